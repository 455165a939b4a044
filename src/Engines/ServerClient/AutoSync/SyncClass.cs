/*
 * Base class for objects whose byte state is split into chunks of at most 16 KB and rebuilt on the
 * receiving side. Derived classes supply the bytes through GetData and accept rebuilt bytes
 * through SetData. The constructor registers the instance with its SyncManager. Changed slices the
 * current data into numbered SyncMessage chunks. MessageReceived checks each incoming chunk,
 * buffers it per sending user in ReceivedBytes until the last one arrives, then passes the whole
 * array to SetData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UseFullFunctions.Engines.BinaryMapper;

namespace UseFullFunctions.Engines.ServerClient.AutoSync
{
    public abstract class SyncClass : IDisposable
    {
        #region Fields

        private const int DATASETMAXSIZE = 16 * 1024;

        private int id;
        private SyncManager manager;
        private string globalId;

        #endregion
        #region Abstract Methods

        protected abstract Byte[] GetData();
        protected abstract void SetData(Byte[] data);

        #endregion
        #region Properties

        /// <summary>
        /// The Id from this Sync Class
        /// </summary>
        public int Id
        {
            get { return this.id; }
            internal set { this.id = value; }
        }

        public SyncManager Manager
        {
            get { return this.manager; }
            private set { this.manager = value; }
        }

        /// <summary>
        /// The global Id from this Class.
        /// </summary>
        public String GlobalId
        {
            get { return this.globalId; }
            set { this.globalId = value; }
        }

        /// <summary>
        /// Holds one partial transfer per sender; an entry is removed once the transfer completes
        /// or a chunk arrives out of order.
        /// </summary>
        private Dictionary<User, List<Byte>> ReceivedBytes = new Dictionary<User, List<byte>>();

        #endregion
        #region Construction/Destruction

        public SyncClass(SyncManager manager)
        {
            // A null manager throws here. GlobalId is built after Add, so it uses whatever Id
            // holds once the object is registered.
            manager.Add(this);
            this.Manager = manager;
            this.GlobalId = "ID=" + this.Id;
        }

        ~SyncClass()
        {
            if (this.Manager != null)
            {
                this.Manager.Remove(this);
                this.Manager = null;
            }
        }

        public virtual void Dispose()
        {
            if (this.Id != -1)
            {
                this.Manager.Remove(this);
                this.Manager = null;
            }
        }

        #endregion
        #region AutoSync

        public void Changed()
        {
            // copy all data to a own list.
            var data = this.GetData().ToList<Byte>();

            // Example: 40,000 bytes / 16,384 = 2.44, rounded up to 3 parts. Empty data gives 0
            // parts, and no message is built.
            var parts = (int)Math.Ceiling(data.Count / (float)SyncClass.DATASETMAXSIZE);
            for (int i = 0; i < parts; i++)
            {
                // fills the Syncmessage data
                var smd = new SyncMessageData();
                smd.SyncManagerId = this.Manager.Id;
                smd.SyncClassId = this.GlobalId;
                smd.MaxDataset = parts;
                smd.CurrentDataset = i + 1;
                // Each chunk starts at i * 16,384 bytes; the last one takes the remainder. For
                // 40,000 bytes, part 3 starts at 32,768 and holds 7,232 bytes.
                smd.DatasetBytes = data.GetRange(i * SyncClass.DATASETMAXSIZE, ((i + 1) * SyncClass.DATASETMAXSIZE >= data.Count ? data.Count - (i * SyncClass.DATASETMAXSIZE) : (SyncClass.DATASETMAXSIZE))).ToArray();

                var message = new SyncMessage();
                message.ClientData.SetSerializeAble(smd);
                message.Type = SyncMessageType.SingleDatasetChanged;
                this.Manager.Send(message);
            }
        }

        internal void MessageReceived(SyncMessage message)
        {
            var smd = message.ClientData.GetSerializeAble<SyncMessageData>();

            var chunk = smd.DatasetBytes;
            // Chunks that are missing, oversized or numbered outside 1 to MaxDataset are dropped
            // silently.
            if (chunk == null || chunk.Length > SyncClass.DATASETMAXSIZE
                || smd.MaxDataset < 1 || smd.CurrentDataset < 1 || smd.CurrentDataset > smd.MaxDataset)
                return;

            // A transfer of a single chunk is applied directly and touches no buffer.
            if (smd.MaxDataset == 1)
            {
                this.SetData(chunk);
            }
            else
            {
                // Buffers are keyed by the sending user, so transfers from different senders do
                // not mix.
                User user = this.Manager.Manager.Users.GetUserFromId(message.MessageRoot.RemoteId);

                List<byte> received;
                if (!this.ReceivedBytes.TryGetValue(user, out received))
                {
                    received = new List<byte>();
                    this.ReceivedBytes.Add(user, received);
                }

                // Chunk 1 clears any leftover bytes, so a sender can restart a transfer at any
                // time.
                if (smd.CurrentDataset == 1)
                    received.Clear(); // a new transfer starts

                // every dataset except the last one is full, and datasets arrive in order
                if (received.Count != (long)(smd.CurrentDataset - 1) * SyncClass.DATASETMAXSIZE
                    || (smd.CurrentDataset < smd.MaxDataset && chunk.Length != SyncClass.DATASETMAXSIZE))
                {
                    // Example: if chunk 3 arrives while only 16,384 bytes are buffered (32,768
                    // expected), the whole buffer is discarded, and the data is only applied after
                    // a fresh run from chunk 1.
                    this.ReceivedBytes.Remove(user);
                    return;
                }

                received.AddRange(chunk);

                if (smd.CurrentDataset == smd.MaxDataset)
                {
                    // The bytes are copied out before the buffer entry is removed, so SetData
                    // receives a complete array.
                    var b = received.ToArray(); // save data
                    this.ReceivedBytes.Remove(user); // reset cache

                    this.SetData(b); // set data after all data is loaded
                }
            }
        }

        #endregion
    }
}
