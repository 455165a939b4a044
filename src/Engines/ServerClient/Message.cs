/*
 * Holds a message's reason code, header bytes and client data, and turns them into one
 * length-prefixed byte array and back. The layout is Reason (int32), header length (int32), header
 * bytes, client-data length (int32), client-data bytes. Load reads this same layout and checks
 * each length against the bytes that remain. MessageRoot is not written by Save.
 */
using System;
using UseFullFunctions.Misc;

namespace UseFullFunctions.Engines.ServerClient
{
    [Serializable]
    public class Message : iLoadSaveAble
    {
        private int reason;
        private MessageRootCookie messageRoot;
        private MessageClientData clientData;
        private Byte[] headerBytes;

        /// <summary>
        /// The reason why this message is been sended
        /// </summary>
        public int Reason
        {
            get { return this.reason; }
            set { this.reason = value; }
        }

        /// <summary>
        /// The MessageRootCookie.
        /// </summary>
        public MessageRootCookie MessageRoot
        {
            get { return this.messageRoot; }
            set { this.messageRoot = value; }
        }

        /// <summary>
        /// Serializeable Data
        /// </summary>
        public MessageClientData ClientData
        {
            get { return this.clientData; }
            private set { this.clientData = value; }
        }

        /// <summary>
        /// A Header which will be send to the Other Client
        /// </summary>
        public Byte[] HeaderBytes
        {
            get { return this.headerBytes; }
            set { this.headerBytes = value; }
        }

        public Message()
        {
            this.MessageRoot = new MessageRootCookie();
            this.ClientData = new MessageClientData();
            // Links the client data back to the message that holds it.
            this.ClientData.Owner = this;
            // An empty header instead of null lets Save write its length without a null check.
            this.HeaderBytes = new Byte[0];
        }

        public virtual void Load(Byte[] data)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
            using (System.IO.BinaryReader r = new System.IO.BinaryReader(ms))
            {
                this.Reason = r.ReadInt32(); // 00 - 03
                int count = r.ReadInt32(); // 04 - 07
                // A negative length, or one larger than the bytes left, throws before any bytes
                // are read.
                if (count < 0 || count > ms.Length - ms.Position)
                    throw new System.IO.EndOfStreamException();
                this.HeaderBytes = r.ReadBytes(count); // 07 - x
                count = r.ReadInt32(); // x - x + 3
                if (count < 0 || count > ms.Length - ms.Position)
                    throw new System.IO.EndOfStreamException();
                this.ClientData.Load(r.ReadBytes(count));
            }
        }

        public virtual Byte[] Save()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            using (System.IO.BinaryReader r = new System.IO.BinaryReader(ms))
            using (System.IO.BinaryWriter w = new System.IO.BinaryWriter(ms))
            {
                w.Write(this.Reason); // 00 - 03
                w.Write(this.HeaderBytes.Length); // 04 - 07
                w.Write(this.HeaderBytes); // 07 - x
                var cdata = this.ClientData.Save(); // x - x + 3 (Clientdatalength)
                w.Write(cdata.Length);
                w.Write(cdata);
                // Rewinds the shared stream so the reader returns everything written. Example: a
                // 2-byte header and 5 bytes of client data give 4 + 4 + 2 + 4 + 5 = 19 bytes.
                ms.Position = 0;
                return r.ReadBytes((int)ms.Length);
            }
        }
    }
}
