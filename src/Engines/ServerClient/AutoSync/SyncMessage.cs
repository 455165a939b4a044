/*
 * A message of the automatic sync. Its Type is kept in the message's Reason, so Save and Load
 * carry it without a layout of their own.
 */
using System;

namespace UseFullFunctions.Engines.ServerClient.AutoSync
{
    [Serializable]
    public class SyncMessage : Message
    {
        /// <summary>
        /// What this message tells its receiver.
        /// </summary>
        public SyncMessageType Type
        {
            get { return (SyncMessageType)this.Reason; }
            set { this.Reason = (int)value; }
        }
    }
}
