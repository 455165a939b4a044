/*
 * Routing data of a received message. It is not written by Message.Save: the receiving Connector
 * fills RemoteId with the id of the user whose connection delivered the message.
 */
using System;

namespace UseFullFunctions.Engines.ServerClient
{
    [Serializable]
    public class MessageRootCookie
    {
        private int remoteId;

        /// <summary>
        /// The id of the user which has sent the message.
        /// </summary>
        public int RemoteId
        {
            get { return this.remoteId; }
            set { this.remoteId = value; }
        }

        public MessageRootCookie()
        {
        }
    }
}
