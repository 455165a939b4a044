/*
 * A small HTTP/1.1 server: listens with a TcpListener, reads each request into a WebProgressTask,
 * finds its session by the session cookie (or starts one) and gives the task to the first of the
 * registered WebServices, more important first, that can work with it; 404 when none can. Each
 * connection carries one request and is closed after the answer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UseFullFunctions.Web.Webserver.Session;

namespace UseFullFunctions.Web.Webserver
{
    public class WebServer
    {
        const string SessionCookie = "session";
        static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

        TcpListener listener;
        Thread acceptThread;
        Dictionary<string, SessionInformation> sessions = new Dictionary<string, SessionInformation>();

        public IPAddress Address { get; private set; }
        /// <summary>
        /// The port to listen on; with 0 a free one is taken, and after Start this holds it.
        /// </summary>
        public int Port { get; private set; }
        /// <summary>
        /// The services asked for each request; register them before Start.
        /// </summary>
        public List<WebService> Services { get; private set; }

        public WebServer(IPAddress address, int port)
        {
            this.Address = address;
            this.Port = port;
            this.Services = new List<WebService>();
        }

        public void Start()
        {
            listener = new TcpListener(Address, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            acceptThread = new Thread(Accept) { IsBackground = true };
            acceptThread.Start();
        }

        /// <summary>
        /// Closes the listener and returns once no more connections are taken; requests already
        /// taken are still answered.
        /// </summary>
        public void Stop()
        {
            listener.Stop();
            acceptThread.Join();
        }

        void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    // Stop closed the listener.
                    return;
                }
                ThreadPool.QueueUserWorkItem(state => Answer(client));
            }
        }

        void Answer(TcpClient client)
        {
            using (client)
            {
                var networkStream = client.GetStream();
                try
                {
                    var task = ReadRequest(new BufferedStream(networkStream));
                    if (task == null)
                        return;
                    FindSession(task);
                    var service = Services.OrderByDescending(s => s.Importance).FirstOrDefault(s => s.CanWorkWith(task));
                    if (service != null)
                        service.ProgressTask(task);
                    else
                        task.ResponseStatus = HttpStatusCode.NotFound;
                    WriteResponse(task, networkStream);
                }
                catch (IOException)
                {
                    // The client closed the connection.
                }
            }
        }

        static WebProgressTask ReadRequest(Stream stream)
        {
            // Request line: "GET /path?query HTTP/1.1"; a connection closed before it is ignored.
            var requestLine = ReadLine(stream);
            if (string.IsNullOrEmpty(requestLine))
                return null;
            var parts = requestLine.Split(' ');
            var target = parts[1].Split(new[] { '?' }, 2);
            var task = new WebProgressTask { Method = parts[0], Path = target[0], Query = target.Length > 1 ? target[1] : "" };
            string line, length;
            while (!string.IsNullOrEmpty(line = ReadLine(stream)))
            {
                int colon = line.IndexOf(':');
                task.RequestHeaders[line.Substring(0, colon)] = line.Substring(colon + 1).Trim();
            }
            if (task.RequestHeaders.TryGetValue("Content-Length", out length))
            {
                task.RequestBody = new byte[int.Parse(length)];
                int read = 0, count;
                while (read < task.RequestBody.Length && (count = stream.Read(task.RequestBody, read, task.RequestBody.Length - read)) > 0)
                    read += count;
            }
            return task;
        }

        static string ReadLine(Stream stream)
        {
            var line = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
                line.Add((byte)b);
            if (b < 0 && line.Count == 0)
                return null;
            return Encoding.ASCII.GetString(line.ToArray()).TrimEnd('\r');
        }

        void FindSession(WebProgressTask task)
        {
            string cookies, key = null;
            if (task.RequestHeaders.TryGetValue("Cookie", out cookies))
                key = cookies.Split(';').Select(c => c.Trim().Split(new[] { '=' }, 2))
                    .Where(c => c.Length == 2 && c[0] == SessionCookie).Select(c => c[1]).FirstOrDefault();
            lock (sessions)
            {
                SessionInformation session;
                if (key == null || !sessions.TryGetValue(key, out session))
                {
                    var bytes = new byte[16];
                    random.GetBytes(bytes);
                    session = new SessionInformation(BitConverter.ToString(bytes).Replace("-", ""), bytes, DateTime.Now);
                    sessions.Add(session.HexKey, session);
                    task.ResponseHeaders["Set-Cookie"] = SessionCookie + "=" + session.HexKey + "; Path=/";
                }
                task.Session = session;
            }
        }

        static void WriteResponse(WebProgressTask task, Stream networkStream)
        {
            var head = new StringBuilder();
            head.AppendFormat("HTTP/1.1 {0} {1}\r\n", (int)task.ResponseStatus, task.ResponseStatus);
            foreach (var header in task.ResponseHeaders)
                head.AppendFormat("{0}: {1}\r\n", header.Key, header.Value);
            head.AppendFormat("Content-Length: {0}\r\nConnection: close\r\n\r\n",
                task.ResponseBody == null ? 0 : task.ResponseBody.AproximateLength());
            var bytes = Encoding.ASCII.GetBytes(head.ToString());
            networkStream.Write(bytes, 0, bytes.Length);
            if (task.ResponseBody != null)
            {
                task.ResponseBody.WriteToStream(networkStream);
                task.ResponseBody.Dispose();
            }
        }
    }
}
