// Stand-in for the game's cloud server (the sliceup*.cloudsave hosts UniHttp calls): server time, web config, cloud load and save, on loopback, data in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace GameServer
{
    public class Server
    {
        const string WebConfigXml =
            "<WebConfig>" +
            "<Common EnableBanner=\"1\"/>" +
            "<DeviceBannerPos><Device Type=\"SM-G9500\" PosY=\"120\"/></DeviceBannerPos>" +
            "</WebConfig>";

        readonly Dictionary<string, string> m_Saves = new Dictionary<string, string>();
        HttpListener m_Listener;

        public int Port { get; private set; }

        // Port 0 picks a free loopback port.
        public void Start(int port)
        {
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                listener.Prefixes.Add("http://localhost:" + p + "/");
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                    if (port != 0 || attempt >= 10) throw;
                    continue;
                }
                m_Listener = listener;
                Port = p;
                return;
            }
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Run()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try { context = m_Listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                try { Handle(context); }
                catch (Exception e) { Console.Error.WriteLine("request failed: " + e.Message); }
            }
        }

        public void Stop()
        {
            m_Listener.Close();
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            int status = 200;
            string body;
            if (request.HttpMethod == "GET" && path == "/h5/data/get_time.php")
            {
                body = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            }
            else if (request.HttpMethod == "GET" && path == "/h5/miraTo/slice_cfg.cfg")
            {
                body = WebConfigXml;
            }
            else if (request.HttpMethod == "POST" && (path == "/h5/data/load_cloud_data.php" || path == "/h5/data/save_cloud_data.php"))
            {
                Dictionary<string, string> form = ReadForm(request);
                string openid;
                if (!form.TryGetValue("openid", out openid) || openid.Length == 0 || !form.ContainsKey("appid") || !form.ContainsKey("token"))
                {
                    status = 400;
                    body = "missing appid, openid or token";
                }
                else if (path == "/h5/data/load_cloud_data.php")
                {
                    lock (m_Saves)
                        body = m_Saves.TryGetValue(openid, out string saved) ? saved : "";
                }
                else
                {
                    string data;
                    form.TryGetValue("data", out data);
                    lock (m_Saves)
                        m_Saves[openid] = data ?? "";
                    body = "0";
                }
            }
            else
            {
                status = 404;
                body = "not found";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        // application/x-www-form-urlencoded, as UnityWebRequest.SerializeSimpleForm writes it.
        static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            string text;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                text = reader.ReadToEnd();
            var form = new Dictionary<string, string>();
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        // Usage: GameServer [--port N]   (default 8765; 0 picks a free port). The first stdout line names the address.
        public static int Main(string[] args)
        {
            int port = 8765;
            for (int i = 0; i < args.Length - 1; i++)
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
            var server = new Server();
            server.Start(port);
            Console.WriteLine("listening on http://127.0.0.1:" + server.Port);
            Console.Out.Flush();
            server.Run();
            return 0;
        }
    }
}
