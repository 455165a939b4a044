/*
 * One TCP link of a Connector to a peer, and the user standing for that peer. Send writes whole
 * frames under a lock, so frames sent from several threads do not interleave.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace UseFullFunctions.Engines.ServerClient
{
    public class Connection
    {
        private TcpClient client;
        private NetworkStream stream;
        private User user;

        /// <summary>
        /// The peer at the other end of this connection.
        /// </summary>
        public User User
        {
            get { return this.user; }
            private set { this.user = value; }
        }

        internal Stream Stream
        {
            get { return this.stream; }
        }

        internal Connection(TcpClient client, User user)
        {
            this.client = client;
            this.stream = client.GetStream();
            this.User = user;
        }

        internal void Send(Byte[] frame)
        {
            lock (this)
                this.Stream.Write(frame, 0, frame.Length);
        }

        internal void Close()
        {
            this.client.Close();
        }
    }
}
