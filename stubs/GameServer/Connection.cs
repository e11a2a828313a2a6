// Stands in for the game's server: one client's TCP link, CRLF-framed JSON, plain or zlib-compressed.
using System;
using System.Net.Sockets;
using System.Text;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace GameServerStandIn
{
    /// <summary>
    /// The client compresses when its build settings say ZipTraffic: then both directions are one
    /// zlib stream per connection, flushed after each message (SharpZipLib Deflater/Inflater, as the
    /// client uses). The first byte the client sends tells which: '{' plain JSON, anything else zlib.
    /// </summary>
    internal class Connection
    {
        private readonly GameServer _server;
        private readonly TcpClient _client;
        private readonly NetworkStream _stream;
        private readonly StringBuilder _text = new StringBuilder();
        private readonly object _sendLock = new object();
        private Inflater _inflater;
        private Deflater _deflater;
        private bool _modeKnown;
        private bool _closed;

        public Connection(GameServer server, TcpClient client)
        {
            _server = server;
            _client = client;
            _stream = client.GetStream();
        }

        public void Run()
        {
            var buffer = new byte[65536];
            var inflated = new byte[65536];
            var decoder = Encoding.UTF8.GetDecoder();
            var chars = new char[Encoding.UTF8.GetMaxCharCount(inflated.Length)];
            try
            {
                int read;
                while ((read = _stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (!_modeKnown)
                    {
                        lock (_sendLock)
                        {
                            _modeKnown = true;
                            if (buffer[0] != (byte)'{')
                            {
                                _inflater = new Inflater();
                                _deflater = new Deflater();
                                _server.Log("Client compresses its traffic (zlib)");
                            }
                        }
                    }
                    if (_inflater == null)
                    {
                        _text.Append(chars, 0, decoder.GetChars(buffer, 0, read, chars, 0));
                    }
                    else
                    {
                        _inflater.SetInput(buffer, 0, read);
                        int count;
                        while ((count = _inflater.Inflate(inflated)) > 0)
                        {
                            _text.Append(chars, 0, decoder.GetChars(inflated, 0, count, chars, 0));
                        }
                    }
                    DispatchLines();
                }
            }
            catch (Exception e)
            {
                if (!_closed)
                {
                    _server.Log("Connection error: " + e.Message);
                }
            }
            Close();
            _server.OnClosed(this);
        }

        private void DispatchLines()
        {
            int end;
            while ((end = IndexOfCrLf()) >= 0)
            {
                string line = _text.ToString(0, end);
                _text.Remove(0, end + 2);
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                try
                {
                    _server.OnRequest(this, line);
                }
                catch (Exception e)
                {
                    _server.Log("Request failed (" + e.Message + "): " + line);
                }
            }
        }

        private int IndexOfCrLf()
        {
            for (int i = 0; i + 1 < _text.Length; i++)
            {
                if (_text[i] == '\r' && _text[i + 1] == '\n')
                {
                    return i;
                }
            }
            return -1;
        }

        public void Send(string json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json + "\r\n");
            lock (_sendLock)
            {
                if (_closed)
                {
                    return;
                }
                try
                {
                    if (_deflater == null)
                    {
                        _stream.Write(bytes, 0, bytes.Length);
                        return;
                    }
                    _deflater.SetInput(bytes);
                    _deflater.Flush();
                    var output = new byte[65536];
                    int count;
                    while ((count = _deflater.Deflate(output)) > 0)
                    {
                        _stream.Write(output, 0, count);
                    }
                }
                catch (Exception e)
                {
                    _server.Log("Send failed: " + e.Message);
                }
            }
        }

        public void Close()
        {
            lock (_sendLock)
            {
                _closed = true;
            }
            _client.Close();
        }
    }
}
