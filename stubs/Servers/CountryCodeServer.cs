// Stand-in for the maker's country-code server: on 127.0.0.1, answers GET <base>/api/countrycode
// with the country of the caller's address as {"result":{"country_code":".."}}.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ServerStandIns
{
    public sealed class CountryCodeServer : IDisposable
    {
        private readonly HttpListener mListener = new HttpListener();

        /// <summary>The address to set ROBOT_SERVER_URL to, e.g. http://127.0.0.1:40123.</summary>
        public string BaseURL { get; private set; }

        /// <summary>The country code it answers with.</summary>
        public string CountryCode { get; set; }

        /// <summary>How many country-code requests it has answered.</summary>
        public int Requests { get { return mRequests; } }

        private int mRequests;

        public CountryCodeServer(string countryCode)
        {
            CountryCode = countryCode;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseURL = "http://127.0.0.1:" + port;
            mListener.Prefixes.Add(BaseURL + "/");
            mListener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        private void Serve()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = mListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                byte[] body;
                if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/api/countrycode")
                {
                    Interlocked.Increment(ref mRequests);
                    body = Encoding.UTF8.GetBytes("{\"result\":{\"country_code\":\"" + CountryCode + "\"}}");
                    context.Response.ContentType = "application/json";
                }
                else
                {
                    context.Response.StatusCode = 404;
                    body = new byte[0];
                }
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            mListener.Close();
        }
    }
}
