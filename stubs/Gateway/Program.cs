// A plain stand-in for the gateway (a device that commands the network), not the real device.
// This is its console entry point.
using System;
using System.IO;
using System.Threading;

namespace Gateway
{
    /// <summary>Console entry point: reads the options, starts the stand-in and keeps it running.</summary>
    public static class Program
    {
        private static GatewayServer server;

        /// <summary>Starts the stand-in gateway and blocks until the process is killed.</summary>
        public static int Main(string[] args)
        {
            int port = 8888, http_port = 80, keepalive = 5;
            string user = "admin", password = "admin";
            string project = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "project.xml");
            try
            {
                if (args.Length % 2 != 0) throw new ArgumentException("missing value for " + args[args.Length - 1]);
                for (int i = 0; i < args.Length; i += 2)
                {
                    string value = args[i + 1];
                    switch (args[i])
                    {
                        case "--port": port = int.Parse(value); break;
                        case "--http-port": http_port = int.Parse(value); break;
                        case "--user": user = value; break;
                        case "--password": password = value; break;
                        case "--project": project = value; break;
                        case "--keepalive": keepalive = int.Parse(value); break;
                        default: throw new ArgumentException("unknown option " + args[i]);
                    }
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
            {
                Console.Error.WriteLine("[gateway] " + e.Message);
                Console.Error.WriteLine("usage: Gateway.exe [--port N] [--http-port N] [--user U] [--password P] [--project FILE] [--keepalive SECS]");
                return 2;
            }
            server = new GatewayServer(port, http_port, user, password, project, keepalive);
            try
            {
                server.start();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[gateway] cannot start: " + e.Message);
                return 1;
            }
            Console.WriteLine("[gateway] listening on 127.0.0.1:" + port + " (http " + http_port + ")");
            Console.Out.Flush();
            // stdin may be /dev/null when started in the background, so block until killed.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
