// Stand-in for the servers the program talks to: each is started by name and port, on 127.0.0.1.
using System;
using System.Threading;

namespace Servers
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[1], out int port))
            {
                Console.Error.WriteLine("usage: Servers vulcan|seldetro|licence|hub PORT | files PORT [FOLDER]");
                return 2;
            }
            HttpStandIn server;
            switch (args[0])
            {
                case "vulcan":
                    server = new VulcanServer(port);
                    break;
                case "seldetro":
                    server = new SeldeTroServer(port);
                    break;
                case "licence":
                    server = new LicenceServer(port);
                    break;
                case "hub":
                    new HubServer(port);
                    Console.WriteLine("hub stand-in on 127.0.0.1:" + port);
                    Thread.Sleep(Timeout.Infinite);
                    return 0;
                case "files":
                    server = new FileServer(port, args.Length > 2 ? args[2] : Environment.CurrentDirectory);
                    break;
                default:
                    Console.Error.WriteLine("unknown server " + args[0]);
                    return 2;
            }
            Console.WriteLine(args[0] + " stand-in on " + server.Url);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
