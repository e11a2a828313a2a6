// Stands in for the game's config server: plain HTTP GET of the files under data/, master config pointed here.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

namespace GameServerStandIn
{
    internal class HttpFiles
    {
        public const string MasterConfigFileName = "configMaster.json";

        private readonly GameServer _server;
        private TcpListener _listener;

        public HttpFiles(GameServer server)
        {
            _server = server;
        }

        public int Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "http-accept" }.Start();
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Serve(client));
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string requestLine = reader.ReadLine() ?? string.Empty;
                    string header;
                    while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                    {
                    }
                    string[] parts = requestLine.Split(' ');
                    int status;
                    byte[] body = parts.Length >= 2 && (parts[0] == "GET" || parts[0] == "HEAD") ? Answer(parts[1], out status) : Error(405, out status);
                    _server.Log(string.Format("HTTP {0} -> {1} ({2} bytes)", requestLine, status, body.Length));
                    string head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\n\r\n",
                        status, status == 200 ? "OK" : "Error", status == 200 ? "application/json; charset=utf-8" : "text/plain", body.Length);
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    if (parts[0] != "HEAD")
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                catch (Exception e)
                {
                    _server.Log("HTTP error: " + e.Message);
                }
            }
        }

        private byte[] Answer(string target, out int status)
        {
            int query = target.IndexOf('?');
            string path = Uri.UnescapeDataString(query >= 0 ? target.Substring(0, query) : target).TrimStart('/');
            if (path.Length == 0 || path.Contains(".."))
            {
                return Error(404, out status);
            }
            string file = Path.Combine(_server.DataDir, path.Replace('/', Path.DirectorySeparatorChar));
            if (!File.Exists(file))
            {
                return Error(404, out status);
            }
            status = 200;
            if (Path.GetFileName(file) == MasterConfigFileName)
            {
                return Encoding.UTF8.GetBytes(PointedHere(File.ReadAllText(file)));
            }
            // A data file names this server's HTTP root as {http}, as the master config's fields point here.
            return Path.GetExtension(file) != ".json" ? File.ReadAllBytes(file)
                : Encoding.UTF8.GetBytes(File.ReadAllText(file).Replace("{http}", _server.ConfigServerUrl));
        }

        /// <summary>
        /// Each master config entry (a top-level object with a "server" field) gets this server's
        /// address: server http://127.0.0.1 (a URL, whose host the client resolves), port the TCP port, config the HTTP root.
        /// </summary>
        private string PointedHere(string json)
        {
            JsonData master = JsonMapper.ToObject(json);
            foreach (string key in master.Keys)
            {
                JsonData entry = master[key];
                if (entry.IsObject && entry.ContainsKey("server"))
                {
                    entry["server"] = "http://127.0.0.1";
                    entry["port"] = _server.TcpPort;
                    entry["config"] = _server.ConfigServerUrl;
                }
            }
            return master.ToJson();
        }

        private static byte[] Error(int code, out int status)
        {
            status = code;
            return Encoding.ASCII.GetBytes(code == 404 ? "Not found" : "Method not allowed");
        }
    }
}
