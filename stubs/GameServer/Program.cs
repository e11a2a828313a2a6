// Stands in for the game's server: the console start (GameServer.exe [--http-port N] [--tcp-port N] [--data DIR]).
using System;
using System.IO;

namespace GameServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int httpPort = 8080;
            int tcpPort = 9933;
            string dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--http-port": httpPort = int.Parse(value); i++; break;
                    case "--tcp-port": tcpPort = int.Parse(value); i++; break;
                    case "--data": dataDir = value; i++; break;
                    default:
                        Console.Error.WriteLine("usage: GameServer.exe [--http-port N] [--tcp-port N] [--data DIR]");
                        return 2;
                }
            }

            var server = new GameServer(dataDir, httpPort, tcpPort);
            server.Start();
            Console.WriteLine("Console lines: drop (close all client connections), push NAME (send data/NAME.json to all clients), quit");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit")
                {
                    break;
                }
                if (line == "drop")
                {
                    server.Drop();
                }
                else if (line.StartsWith("push "))
                {
                    server.Push(line.Substring(5).Trim());
                }
                else if (line.Length > 0)
                {
                    Console.WriteLine("unknown: " + line);
                }
            }
            if (line == null)
            {
                // Standard input closed (started in the background): serve until the process is killed.
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            server.Stop();
            return 0;
        }
    }
}
