// Stand-in for the broadcaster web sites (uitzendinggemist, player.omroep.nl, rtl.nl, net5, sbs6,
// veronicatv): an HTTP proxy on 127.0.0.1 that answers each site's pages from sites.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Sites
{
    /// <summary>
    /// What a page request answers.
    /// </summary>
    public class Response
    {
        public int Status = 200;
        public string ContentType = "text/html";
        public byte[] Body = new byte[0];
        public string SetCookie;

        public static Response Text(string contentType, string text)
        {
            return new Response { ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };
        }

        public static readonly Response NotFound = new Response { Status = 404, Body = Encoding.ASCII.GetBytes("Not found") };
    }

    /// <summary>
    /// Takes proxy requests (GET http://host/path HTTP/1.1) and hands them to the site's pages.
    /// </summary>
    public class Server
    {
        private TcpListener listener;
        private Pages pages = new Pages();

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Listens on 127.0.0.1 at the port (0: any free one) and answers on a thread of its own.
        /// </summary>
        public static Server Start(int port)
        {
            Server server = new Server();
            server.listener = new TcpListener(IPAddress.Loopback, port);
            server.listener.Start();
            new Thread(server.Accept) { IsBackground = true }.Start();
            return server;
        }

        public static void Main(string[] args)
        {
            Server server = Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
            Console.WriteLine("Sites stand-in listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Answer(client)) { IsBackground = true }.Start();
            }
        }

        private void Answer(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
                Dictionary<string, string> cookies = new Dictionary<string, string>();
                string header;
                while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                {
                    if (header.StartsWith("Cookie:", StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (string cookie in header.Substring(7).Split(';'))
                        {
                            string[] pair = cookie.Trim().Split(new[] { '=' }, 2);
                            cookies[pair[0]] = pair.Length > 1 ? pair[1] : "";
                        }
                    }
                }

                Uri url;
                // Only a GET whose target is an absolute URI, the form a proxy receives, reaches
                // the pages; any other method, or a plain path that an HTTP server would also
                // serve, gets 404 here.
                Response response = requestLine.Length == 3 && requestLine[0] == "GET" && Uri.TryCreate(requestLine[1], UriKind.Absolute, out url)
                    ? pages.Render(url, cookies) : Response.NotFound;

                StringBuilder head = new StringBuilder();
                head.Append("HTTP/1.1 " + response.Status + (response.Status == 200 ? " OK" : " Not Found") + "\r\n");
                head.Append("Content-Type: " + response.ContentType + "\r\n");
                head.Append("Content-Length: " + response.Body.Length + "\r\n");
                if (response.SetCookie != null)
                {
                    head.Append("Set-Cookie: " + response.SetCookie + "\r\n");
                }
                // Each connection carries exactly one answer and is then closed, unlike the
                // HTTP/1.1 default of keeping it open for further requests.
                head.Append("Connection: close\r\n\r\n");
                byte[] headBytes = Encoding.ASCII.GetBytes(head.ToString());
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(response.Body, 0, response.Body.Length);
            }
        }
    }
}
