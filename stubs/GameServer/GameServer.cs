// Stands in for the game's server: serves data/ over HTTP and answers the game's TCP commands from data/ files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using LitJson;

namespace GameServerStandIn
{
    /// <summary>
    /// HTTP on 127.0.0.1:HttpPort serves the files under the data folder (the master config with
    /// its server, port and config fields pointing here). TCP on 127.0.0.1:TcpPort answers each
    /// CRLF-framed JSON command. A top-level data/*.json file whose "cmd" is a command number is
    /// that command's data file; its "push" names (one or a list) are data files sent after the reply.
    /// A data file answers an item by its key with "answers": [{ "when": {request fields}, reply fields }],
    /// and a list of asked items with "eachOf": "request list", "items": [{ "when": {element fields}, item }].
    /// </summary>
    public class GameServer
    {
        // Commands whose replies the client hands to NetworkCommandsProcessor.OnLogin.
        private static readonly HashSet<int> LoginCommands = new HashSet<int> { 0, 25, 35, 36, 41, 45, 80, 81 };
        private const int ServerReadyCommand = 9;

        private readonly List<Connection> _connections = new List<Connection>();
        private TcpListener _tcpListener;
        private HttpFiles _http;

        public GameServer(string dataDir, int httpPort = 0, int tcpPort = 0)
        {
            DataDir = Path.GetFullPath(dataDir);
            HttpPort = httpPort;
            TcpPort = tcpPort;
            Log = Console.WriteLine;
            Now = ServerTime;
        }

        public string DataDir { get; private set; }
        /// <summary>The HTTP port; after Start, the one actually bound (when 0 was asked).</summary>
        public int HttpPort { get; private set; }
        /// <summary>The TCP port; after Start, the one actually bound (when 0 was asked).</summary>
        public int TcpPort { get; private set; }
        public string ConfigServerUrl { get { return "http://127.0.0.1:" + HttpPort; } }
        public Action<string> Log { get; set; }
        /// <summary>The server's time in Unix milliseconds (servt, a data file's "{now}").</summary>
        public Func<long> Now { get; set; }

        public void Start()
        {
            _tcpListener = new TcpListener(IPAddress.Loopback, TcpPort);
            _tcpListener.Start();
            TcpPort = ((IPEndPoint)_tcpListener.LocalEndpoint).Port;
            _http = new HttpFiles(this);
            HttpPort = _http.Start(HttpPort);
            new Thread(AcceptLoop) { IsBackground = true, Name = "tcp-accept" }.Start();
            Log(string.Format("Game server stand-in: http {0}, tcp 127.0.0.1:{1}, data {2}", ConfigServerUrl, TcpPort, DataDir));
        }

        public void Stop()
        {
            if (_tcpListener != null)
            {
                _tcpListener.Stop();
                _tcpListener = null;
            }
            if (_http != null)
            {
                _http.Stop();
                _http = null;
            }
            Drop();
        }

        /// <summary>Closes every client connection (the client then reconnects).</summary>
        public void Drop()
        {
            foreach (Connection connection in Snapshot())
            {
                connection.Close();
            }
            Log("Dropped all client connections");
        }

        /// <summary>Sends data/NAME.json to every connected client.</summary>
        public void Push(string name)
        {
            JsonData push = ReadDataFile(name);
            if (push == null)
            {
                Log("No data file for push " + name);
                return;
            }
            foreach (Connection connection in Snapshot())
            {
                SendPush(connection, push);
            }
        }

        private List<Connection> Snapshot()
        {
            lock (_connections)
            {
                return new List<Connection>(_connections);
            }
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _tcpListener.AcceptTcpClient();
                    var connection = new Connection(this, client);
                    lock (_connections)
                    {
                        _connections.Add(connection);
                    }
                    Log("Client connected from " + client.Client.RemoteEndPoint);
                    new Thread(connection.Run) { IsBackground = true, Name = "tcp-client" }.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        internal void OnClosed(Connection connection)
        {
            lock (_connections)
            {
                _connections.Remove(connection);
            }
            Log("Client disconnected");
        }

        internal void OnRequest(Connection connection, string line)
        {
            JsonData request;
            try
            {
                request = JsonMapper.ToObject(line);
            }
            catch (Exception e)
            {
                Log("Bad request (" + e.Message + "): " + line);
                return;
            }
            if (!request.IsObject || !request.ContainsKey("cmd") || !request["cmd"].IsInt)
            {
                Log("Request without cmd: " + line);
                return;
            }
            Log("<- " + Masked(request).ToJson());

            List<string> pushNames;
            Send(connection, Reply(request, out pushNames));
            foreach (string name in pushNames)
            {
                JsonData push = ReadDataFile(name);
                if (push == null)
                {
                    Log("No data file for push " + name);
                    continue;
                }
                SendPush(connection, push);
            }
        }

        /// <summary>
        /// The reply to a request (an object with an int "cmd"): the request's fields (a login's client id), then
        /// its command's data file's; and the names of the data files pushed after it.
        /// </summary>
        public JsonData Reply(JsonData request, out List<string> pushNames)
        {
            int cmd = (int)request["cmd"];
            var reply = NewObject();
            reply["success"] = true;
            if (LoginCommands.Contains(cmd))
            {
                reply["clientID"] = Guid.NewGuid().ToString();
                reply["clientRole"] = 0;
            }
            else if (cmd != ServerReadyCommand)
            {
                foreach (string key in request.Keys)
                {
                    reply[key] = request[key];
                }
            }

            JsonData data = ReadDataFile(FindDataFile(cmd));
            pushNames = new List<string>();
            if (data != null)
            {
                foreach (string key in data.Keys)
                {
                    if (key == "push")
                    {
                        CollectNames(data[key], pushNames);
                    }
                    else if (key == "answers")
                    {
                        // The first answer whose "when" fields the request holds: the item asked for by its key.
                        JsonData answer = FirstMatch(data[key], request);
                        if (answer != null)
                        {
                            foreach (string field in answer.Keys)
                            {
                                if (field == "push") CollectNames(answer[field], pushNames);
                                else if (field != "when") reply[field] = answer[field];
                            }
                        }
                    }
                    else if (key == "eachOf")
                    {
                        // For each element of the request's list, the first item whose "when" fields it holds.
                        var items = new JsonData();
                        items.SetJsonType(JsonType.Array);
                        JsonData asked = request.ContainsKey((string)data[key]) ? request[(string)data[key]] : null;
                        for (int i = 0; asked != null && asked.IsArray && i < asked.Count; i++)
                        {
                            JsonData item = FirstMatch(data["items"], asked[i]);
                            var copy = NewObject();
                            if (item != null) foreach (string field in item.Keys) if (field != "when") copy[field] = item[field];
                            items.Add(copy);
                        }
                        reply["data"] = items;
                    }
                    else if (key != "items")
                    {
                        reply[key] = data[key];
                    }
                }
            }
            reply["cmd"] = cmd;
            reply["servt"] = Now();
            reply["messageId"] = request.ContainsKey("messageId") ? request["messageId"] : new JsonData(string.Empty);
            return reply;
        }

        private void SendPush(Connection connection, JsonData push)
        {
            var message = NewObject();
            foreach (string key in push.Keys)
            {
                message[key] = push[key];
            }
            message["servt"] = Now();
            // The client reads messageId from every message; a push answers no request of its own.
            if (!message.ContainsKey("messageId"))
            {
                message["messageId"] = string.Empty;
            }
            Send(connection, message);
        }

        private void Send(Connection connection, JsonData message)
        {
            string json = message.ToJson();
            Log("-> " + json);
            connection.Send(json);
        }

        private static void CollectNames(JsonData value, List<string> names)
        {
            if (value.IsArray)
            {
                for (int i = 0; i < value.Count; i++)
                {
                    names.Add((string)value[i]);
                }
            }
            else
            {
                names.Add((string)value);
            }
        }

        private static JsonData FirstMatch(JsonData candidates, JsonData asked)
        {
            for (int i = 0; candidates.IsArray && asked.IsObject && i < candidates.Count; i++)
            {
                JsonData when = candidates[i].ContainsKey("when") ? candidates[i]["when"] : NewObject();
                bool all = true;
                foreach (string field in when.Keys)
                {
                    all &= asked.ContainsKey(field) && asked[field].ToJson() == when[field].ToJson();
                }
                if (all)
                {
                    return candidates[i];
                }
            }
            return null;
        }

        /// <summary>Name (file name less .json) of the top-level data file whose "cmd" is this number.</summary>
        private string FindDataFile(int cmd)
        {
            // By name, so that of a request's file and its pushes' (LoadBasesData, LoadBasesDataOverCapacity) the request's comes first.
            string[] paths = Directory.GetFiles(DataDir, "*.json");
            Array.Sort(paths, StringComparer.Ordinal);
            foreach (string path in paths)
            {
                JsonData data = ReadJson(path);
                if (data != null && data.IsObject && data.ContainsKey("cmd") && data["cmd"].IsInt && (int)data["cmd"] == cmd)
                {
                    return Path.GetFileNameWithoutExtension(path);
                }
            }
            return null;
        }

        private JsonData ReadDataFile(string name)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(new[] { '/', '\\' }) >= 0 || name.Contains(".."))
            {
                return null;
            }
            string path = Path.Combine(DataDir, name + ".json");
            JsonData data = File.Exists(path) ? ReadJson(path) : null;
            return data != null && data.IsObject ? data : null;
        }

        // A data file's value "{now+MS}" ("{now}", "{now-MS}") is the time MS after now: a time the client counts down from now.
        public static string WithTimes(string json, long now)
        {
            return Regex.Replace(json, "\"\\{now([+-][0-9]+)?\\}\"", m => (now + (m.Groups[1].Success ? long.Parse(m.Groups[1].Value) : 0)).ToString());
        }

        private JsonData ReadJson(string path)
        {
            try
            {
                return JsonMapper.ToObject(WithTimes(File.ReadAllText(path), Now()));
            }
            catch (Exception e)
            {
                Log("Can't read " + path + ": " + e.Message);
                return null;
            }
        }

        private static JsonData Masked(JsonData request)
        {
            if (!request.ContainsKey("password"))
            {
                return request;
            }
            var copy = NewObject();
            foreach (string key in request.Keys)
            {
                copy[key] = key == "password" ? new JsonData("***") : request[key];
            }
            return copy;
        }

        internal static JsonData NewObject()
        {
            var data = new JsonData();
            data.SetJsonType(JsonType.Object);
            return data;
        }

        private static long ServerTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
