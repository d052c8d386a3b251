// Stand-in for the game's time server http://valrorogames.example/Date.php (not its code): a tiny local HTTP server reached through the HTTP proxy setting.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    /// <summary>
    /// Answers every request with the machine's local time as
    /// {"year":"2026","month":"12","day":"13","hour":"15","min":"4","sec":"9"}.
    /// HttpClient.DefaultProxy points at it, so any http URL (the game's Date.php) lands here.
    /// </summary>
    public static class TimeServer
    {
        static readonly object gate = new object();
        static TcpListener listener;
        static int port;

        /// <summary>Starts the server once; returns its port.</summary>
        public static int Start()
        {
            lock (gate)
            {
                if (listener != null) return port;
                listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                port = ((IPEndPoint)listener.LocalEndpoint).Port;
                Thread accept = new Thread(AcceptLoop) { IsBackground = true, Name = "TimeServer" };
                accept.Start();
                HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{port}");
                Console.WriteLine($"[timeserver] listening on 127.0.0.1:{port}");
                return port;
            }
        }

        static void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        static void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    client.ReceiveTimeout = 5000;
                    ReadHead(stream);
                    DateTime now = DateTime.Now;
                    string json = "{\"year\":\"" + now.Year + "\",\"month\":\"" + now.Month + "\",\"day\":\"" + now.Day
                        + "\",\"hour\":\"" + now.Hour + "\",\"min\":\"" + now.Minute + "\",\"sec\":\"" + now.Second + "\"}";
                    byte[] body = Encoding.UTF8.GetBytes(json);
                    string head = "HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + body.Length
                        + "\r\nConnection: close\r\n\r\n";
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(body, 0, body.Length);
                    stream.Flush();
                    client.Client.Shutdown(SocketShutdown.Send);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[timeserver] " + e.Message);
            }
        }

        // Reads up to the blank line that ends the request head (GETs carry no body).
        static void ReadHead(NetworkStream stream)
        {
            byte[] buf = new byte[1];
            int matched = 0, total = 0;
            string end = "\r\n\r\n";
            while (matched < 4 && total < 64 * 1024)
            {
                int n = stream.Read(buf, 0, 1);
                if (n <= 0) return;
                total++;
                matched = buf[0] == end[matched] ? matched + 1 : (buf[0] == '\r' ? 1 : 0);
            }
        }
    }
}
