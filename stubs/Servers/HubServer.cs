// Stand-in for the local launcher hub: a TCP server on 127.0.0.1 that refuses every application the authorization to play.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Servers
{
    // One message a line: its kind, then its fields, separated by '|' and escaped, as the launcher client writes them.
    public class HubServer : IDisposable
    {
        readonly TcpListener m_Listener;

        public HubServer(int port)
        {
            m_Listener = new TcpListener(IPAddress.Loopback, port);
            m_Listener.Start();
            Task.Run(Accept);
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await m_Listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            {
                var reader = new StreamReader(client.GetStream());
                var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                string line, name = "a client";
                try
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] message = Array.ConvertAll(line.Split('|'), Uri.UnescapeDataString);
                        if (message[0] == "HELLO")
                            name = message[1];
                        if (message[0] == "HELLO" && message[1] != "HUB")
                            Send(writer, "AUTHORIZATION", "False", message[1], "", "", "", "", "This application is not authorized by the hub.");
                        else if (message[0] == "LAUNCH_APP")
                            Send(writer, "ERROR", "AppNotFound", "No application " + message[2] + " in the hub.");
                        else if (message[0] == "STOP_APP")
                            Send(writer, "APP_STOPPED");
                    }
                }
                catch (IOException)
                {
                }
                Console.WriteLine("hub: the connection of " + name + " is closed");
            }
        }

        static void Send(StreamWriter writer, params string[] message) => writer.WriteLine(string.Join("|", Array.ConvertAll(message, Uri.EscapeDataString)));

        public void Dispose() => m_Listener.Stop();
    }
}
