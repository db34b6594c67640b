// Stand-in for the app maker's servers: one HTTP listener on 127.0.0.1 answering each service's path (the app's URL table points at it through ROBOT_SERVER_URL).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ServerStandIn
{
    /// <summary>One request a stand-in server received.</summary>
    public sealed class HttpCall
    {
        public string Method { get; internal set; }
        public string Path { get; internal set; }
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Body { get; internal set; }
        /// <summary>The fields of a url-encoded form body (empty for other bodies).</summary>
        public Dictionary<string, string> Form { get; } = new Dictionary<string, string>(StringComparer.Ordinal);
        /// <summary>What the server made of it (e.g. whether its signature held).</summary>
        public string Note { get; internal set; }
    }

    /// <summary>
    /// The maker's servers, each a path under one base address. Every answer is JSON with HTTP 200
    /// (an unknown path gets 404). Each service lives in its own file and adds its path in its
    /// Attach hook.
    /// </summary>
    public static partial class Servers
    {
        public const string BaseURLSetting = "ROBOT_SERVER_URL";
        public const int DefaultPort = 18980;

        private static readonly object sSync = new object();
        private static readonly Dictionary<string, Func<HttpCall, string>> sRoutes = new Dictionary<string, Func<HttpCall, string>>(StringComparer.Ordinal);
        private static readonly List<HttpCall> sReceived = new List<HttpCall>();
        private static HttpListener sListener;

        /// <summary>The base address while started ("http://127.0.0.1:port"), else null.</summary>
        public static string BaseURL { get; private set; }

        /// <summary>
        /// Starts listening (once; later calls return the running address). port -1 takes the port of
        /// ROBOT_SERVER_URL (default 18980); 0 takes a free port.
        /// </summary>
        public static string Start(int port = -1)
        {
            lock (sSync)
            {
                if (sListener != null)
                {
                    return BaseURL;
                }
                if (port < 0)
                {
                    port = DefaultPort;
                    string setting = Environment.GetEnvironmentVariable(BaseURLSetting);
                    Uri uri;
                    if (!string.IsNullOrEmpty(setting) && Uri.TryCreate(setting, UriKind.Absolute, out uri))
                    {
                        port = uri.Port;
                    }
                }
                if (port == 0)
                {
                    TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                }
                sRoutes.Clear();
                AttachBulletins();
                AttachAnalytics();
                AttachActivation();
                AttachAccount();
                AttachGrowth();
                AttachCountryCode();

                BaseURL = "http://127.0.0.1:" + port;
                sListener = new HttpListener();
                sListener.Prefixes.Add(BaseURL + "/");
                sListener.Start();
                HttpListener listener = sListener;
                Thread thread = new Thread(() => Serve(listener));
                thread.IsBackground = true;
                thread.Name = "maker servers";
                thread.Start();
                return BaseURL;
            }
        }

        static partial void AttachBulletins();
        static partial void AttachAnalytics();
        static partial void AttachActivation();
        static partial void AttachAccount();
        static partial void AttachGrowth();
        static partial void AttachCountryCode();

        public static void Stop()
        {
            lock (sSync)
            {
                if (sListener != null)
                {
                    sListener.Close();
                    sListener = null;
                    BaseURL = null;
                }
            }
        }

        /// <summary>Answers the path (exact, without the query) with the handler's JSON.</summary>
        public static void Route(string path, Func<HttpCall, string> handler)
        {
            lock (sSync)
            {
                sRoutes[path] = handler;
            }
        }

        /// <summary>The requests received on the path, oldest first.</summary>
        public static List<HttpCall> Received(string path)
        {
            lock (sSync)
            {
                return sReceived.FindAll(call => call.Path == path);
            }
        }

        public static void ClearReceived()
        {
            lock (sSync)
            {
                sReceived.Clear();
            }
        }

        private static void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("server: " + e.Message);
                }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            HttpCall call = new HttpCall();
            call.Method = request.HttpMethod;
            call.Path = request.Url.AbsolutePath;
            foreach (string name in request.Headers.AllKeys)
            {
                call.Headers[name] = request.Headers[name];
            }
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                call.Body = reader.ReadToEnd();
            }
            if ((request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                foreach (string pair in call.Body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    string key = eq < 0 ? pair : pair.Substring(0, eq);
                    string value = eq < 0 ? "" : pair.Substring(eq + 1);
                    call.Form[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
                }
            }

            Func<HttpCall, string> handler;
            lock (sSync)
            {
                sRoutes.TryGetValue(call.Path, out handler);
            }
            string body = handler != null ? handler(call) : null;
            lock (sSync)
            {
                sReceived.Add(call);
            }
            Console.Error.WriteLine("server: " + call.Method + " " + call.Path + (call.Note != null ? " (" + call.Note + ")" : ""));

            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "{\"message\":\"not found\"}");
            context.Response.StatusCode = handler != null ? 200 : 404;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
