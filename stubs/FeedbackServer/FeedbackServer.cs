// Stand-in for the game's feedback server (a php page the Feedback window posts to): listens on
// loopback only, takes the form fields "contact" and "message" of each POST and appends them as
// one JSON line to a file. Run it with `dotnet run --project stubs/FeedbackServer [PORT] [FILE]`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace StandIn
{
    public class FeedbackServer
    {
        public const int DefaultPort = 8642;

        readonly HttpListener m_listener = new HttpListener();
        readonly string m_file;
        readonly object m_lock = new object();

        public string Url { get; }

        public FeedbackServer(int port, string file)
        {
            Url = "http://127.0.0.1:" + port + "/";
            m_file = Path.GetFullPath(file);
            m_listener.Prefixes.Add(Url);
        }

        public void Start()
        {
            m_listener.Start();
            Task.Run(Serve);
        }

        public void Stop() => m_listener.Close();

        async Task Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await m_listener.GetContextAsync(); }
                catch (Exception) { return; }
                Answer(ctx);
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            string reply = "ok";
            if (ctx.Request.HttpMethod != "POST")
            {
                ctx.Response.StatusCode = 405;
                reply = "POST contact and message";
            }
            else
            {
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                Dictionary<string, string> form = new Dictionary<string, string>();
                foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] kv = pair.Split('=', 2);
                    form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
                }
                string line = JsonSerializer.Serialize(new
                {
                    time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    contact = form.GetValueOrDefault("contact", ""),
                    message = form.GetValueOrDefault("message", "")
                }, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
                lock (m_lock) File.AppendAllText(m_file, line + "\n");
                Console.WriteLine("feedback stored: " + line);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            ctx.Response.ContentType = "text/plain; charset=utf-8";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
            string file = args.Length > 1 ? args[1] : "feedback.jsonl";
            FeedbackServer server = new FeedbackServer(port, file);
            server.Start();
            Console.WriteLine("feedback server on " + server.Url + ", storing to " + server.m_file + " (Ctrl-C stops)");
            Task.Delay(-1).Wait();
        }
    }
}
