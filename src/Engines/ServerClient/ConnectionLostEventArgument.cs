/*
 * Event data for a lost connection, holding the connector, the connection and the message being
 * sent when the connection failed. These three are fixed at construction and readable only. Retry
 * and UserLogout are settable, so whoever handles the event can change them.
 */
using System;

namespace UseFullFunctions.Engines.ServerClient
{
    [Serializable]
    public class ConnectionLostEventArgument : EventArgs
    {
        private Connector connector;
        private Connection connection;
        private Boolean retry;
        private Boolean userLogout;
        private Message sendedMessage;

        /// <summary>
        /// Gets the connector which lost the connection
        /// </summary>
        public Connector Connector
        {
            get { return this.connector; }
            private set { this.connector = value; }
        }


        /// <summary>
        /// Gets the connection which is lost.
        /// </summary>
        public Connection Connection
        {
            get { return this.connection; }
            private set { this.connection = value; }
        }

        /// <summary>
        /// Gets or sets a Value indicating whether a retry of the message sending should be started or not.
        /// </summary>
        public Boolean Retry
        {
            get { return this.retry; }
            set { this.retry = value; }
        }

        /// <summary>
        /// Gets or sets a value which indicates if the connection is lost because of a user logout.
        /// </summary>
        public Boolean UserLogout
        {
            get { return this.userLogout; }
            set { this.userLogout = value; }
        }

        /// <summary>
        /// Gets the message which was tryed to be sended when the connection is broken.
        /// </summary>
        public Message SendedMessage
        {
            get { return this.sendedMessage; }
            private set { this.sendedMessage = value; }
        }

        /// <summary>
        /// No argument is checked, so any of the three can be null.
        /// </summary>
        public ConnectionLostEventArgument(Connector connector, Connection connection, Message sendedMessage)
        {
            this.Connector = connector;
            this.Connection = connection;
            this.SendedMessage = sendedMessage;
            //Default values
            this.Retry = false;
            // Starts as true, so the loss counts as a user logout unless someone sets it to false.
            this.UserLogout = true;
        }
    }
}
