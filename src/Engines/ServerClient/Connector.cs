/*
 * One end of the server/client engine. In server mode (Listen) it accepts peers on a TCP address
 * and port, in client mode (Connect) it connects to one; either way it keeps one Connection and one
 * User per peer. Send writes a message to every peer as a frame: the message's type name, then the
 * length of its Save() bytes and the bytes. A receiving thread per connection loads each frame
 * into a new message of that type, sets MessageRoot.RemoteId to the sender's user id and hands it
 * to MessageReceived, one message at a time. When a link fails, ConnectionLost is raised once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UseFullFunctions.Engines.ServerClient
{
    public class Connector : IDisposable
    {
        private TcpListener listener;
        private List<Connection> connections = new List<Connection>();
        private UserCollection users = new UserCollection();
        private int lastUserId;
        private object receiveLock = new object();

        /// <summary>
        /// Raised for each received message, on the receiving thread of its connection.
        /// </summary>
        public event Action<Message> MessageReceived;

        /// <summary>
        /// Raised when the link to a peer fails. Afterwards the user is removed from Users if
        /// UserLogout is set, and a client sends the message again if Retry is set.
        /// </summary>
        public event EventHandler<ConnectionLostEventArgument> ConnectionLost;

        /// <summary>
        /// The connected users.
        /// </summary>
        public UserCollection Users
        {
            get { return this.users; }
        }

        /// <summary>
        /// The address and port the server listens on (port 0 given to Listen is read back here).
        /// </summary>
        public IPEndPoint LocalEndPoint
        {
            get { return (IPEndPoint)this.listener.LocalEndpoint; }
        }

        /// <summary>
        /// Server mode: accepts peers on the given address and port.
        /// </summary>
        public void Listen(IPAddress address, int port)
        {
            this.listener = new TcpListener(address, port);
            this.listener.Start();
            this.StartThread(this.Accept);
        }

        /// <summary>
        /// Client mode: connects to a server on the given address and port.
        /// </summary>
        public void Connect(IPAddress address, int port)
        {
            TcpClient client = new TcpClient();
            client.Connect(address, port);
            this.Open(client);
        }

        /// <summary>
        /// Sends the message to every connected peer.
        /// </summary>
        public void Send(Message message)
        {
            Byte[] frame;
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                Byte[] data = message.Save();
                w.Write(message.GetType().AssemblyQualifiedName);
                w.Write(data.Length);
                w.Write(data);
                frame = ms.ToArray();
            }

            Connection[] all;
            lock (this.connections)
                all = this.connections.ToArray();
            foreach (Connection c in all)
            {
                try
                {
                    c.Send(frame);
                }
                catch (IOException)
                {
                    this.Lost(c, message);
                }
                catch (ObjectDisposedException)
                {
                    this.Lost(c, message);
                }
            }
        }

        /// <summary>
        /// Stops listening and closes all connections, without raising ConnectionLost.
        /// </summary>
        public void Dispose()
        {
            if (this.listener != null)
                this.listener.Stop();
            Connection[] all;
            lock (this.connections)
            {
                all = this.connections.ToArray();
                this.connections.Clear();
            }
            foreach (Connection c in all)
                c.Close();
        }

        private void StartThread(ThreadStart start)
        {
            Thread t = new Thread(start);
            t.IsBackground = true;
            t.Start();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = this.listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    // Dispose stopped the listener.
                    return;
                }
                this.Open(client);
            }
        }

        private void Open(TcpClient client)
        {
            Connection c = new Connection(client, new User(Interlocked.Increment(ref this.lastUserId)));
            lock (this.users)
                this.users.Add(c.User);
            lock (this.connections)
                this.connections.Add(c);
            this.StartThread(() => this.Receive(c));
        }

        private void Receive(Connection c)
        {
            try
            {
                BinaryReader r = new BinaryReader(c.Stream);
                while (true)
                {
                    Message message = (Message)Activator.CreateInstance(Type.GetType(r.ReadString()));
                    message.Load(r.ReadBytes(r.ReadInt32()));
                    message.MessageRoot.RemoteId = c.User.Id;
                    lock (this.receiveLock)
                        this.MessageReceived?.Invoke(message);
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            this.Lost(c, null);
        }

        private void Lost(Connection c, Message sendedMessage)
        {
            // Only the first failure of a connection still finds it in the list.
            lock (this.connections)
                if (!this.connections.Remove(c))
                    return;
            c.Close();

            ConnectionLostEventArgument e = new ConnectionLostEventArgument(this, c, sendedMessage);
            this.ConnectionLost?.Invoke(this, e);
            if (e.UserLogout)
                lock (this.users)
                    this.users.Remove(c.User);
            if (e.Retry && sendedMessage != null && this.listener == null)
                this.Send(sendedMessage);
        }
    }
}
