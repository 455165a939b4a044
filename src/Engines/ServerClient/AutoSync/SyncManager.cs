/*
 * Holds the SyncClass objects of one sync id on a Connector. Add gives each object its Id, Remove
 * sets it to -1. Chunks of a changed object are sent through the Connector; each received
 * SyncMessage whose SyncManagerId equals this Id goes to the object whose GlobalId equals its
 * SyncClassId.
 */
using System.Collections.Generic;

namespace UseFullFunctions.Engines.ServerClient.AutoSync
{
    public class SyncManager
    {
        private int id;
        private Connector manager;
        private int nextId;
        private List<SyncClass> syncClasses = new List<SyncClass>();

        /// <summary>
        /// The Id which must be the same on both ends.
        /// </summary>
        public int Id
        {
            get { return this.id; }
            private set { this.id = value; }
        }

        /// <summary>
        /// The Connector which sends and receives the messages.
        /// </summary>
        public Connector Manager
        {
            get { return this.manager; }
            private set { this.manager = value; }
        }

        public SyncManager(Connector manager, int id)
        {
            this.Manager = manager;
            this.Id = id;
            manager.MessageReceived += this.MessageReceived;
        }

        internal void Add(SyncClass syncClass)
        {
            lock (this.syncClasses)
            {
                syncClass.Id = this.nextId++;
                this.syncClasses.Add(syncClass);
            }
        }

        internal void Remove(SyncClass syncClass)
        {
            lock (this.syncClasses)
            {
                this.syncClasses.Remove(syncClass);
                syncClass.Id = -1;
            }
        }

        internal void Send(SyncMessage message)
        {
            this.Manager.Send(message);
        }

        private void MessageReceived(Message message)
        {
            SyncMessage syncMessage = message as SyncMessage;
            if (syncMessage == null)
                return;
            SyncMessageData smd = syncMessage.ClientData.GetSerializeAble<SyncMessageData>();
            if (smd.SyncManagerId != this.Id)
                return;

            SyncClass target;
            lock (this.syncClasses)
                target = this.syncClasses.Find(c => c.GlobalId == smd.SyncClassId);
            if (target != null)
                target.MessageReceived(syncMessage);
        }
    }
}
