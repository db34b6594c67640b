// Stand-in for the firmware file server (the URL table's FirmwareAddress): serves the CFG files and
// packages in its folder (the setting's, a test's, or the shipped stand-in folder Servers/Firmware).
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace ServerStandIn
{
    /// <summary>
    /// HTTP on 127.0.0.1: GET &lt;BaseURL&gt;/api/firmware/&lt;name&gt; answers the file &lt;Folder&gt;/&lt;name&gt;,
    /// 404 when there is none. The app finds it when its ROBOT_SERVER_URL setting is BaseURL.
    /// </summary>
    public sealed class FirmwareServer : IDisposable
    {
        public const string FirmwarePath = "/api/firmware/";
        public const string FolderSetting = "ROBOT_FIRMWARE_FOLDER";

        private readonly HttpListener mListener = new HttpListener();
        private readonly Thread mThread;

        public string Folder { get; }

        /// <summary>http://127.0.0.1:&lt;port&gt;, without a trailing slash.</summary>
        public string BaseURL { get; }

        /// <summary>
        /// Serves folder's files (null: the ROBOT_FIRMWARE_FOLDER setting's, else the shipped
        /// Servers/Firmware) beside the other servers' stand-in, on its base address.
        /// </summary>
        public static FirmwareServer Start(string folder = null)
        {
            folder = folder ?? Environment.GetEnvironmentVariable(FolderSetting);
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(AppContext.BaseDirectory, "Servers", "Firmware");
            }
            return new FirmwareServer(folder, new Uri(Servers.Start()).Port);
        }

        private FirmwareServer(string folder, int port)
        {
            Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Folder);
            BaseURL = "http://127.0.0.1:" + port;
            mListener.Prefixes.Add(BaseURL + FirmwarePath);
            mListener.Start();
            mThread = new Thread(Serve);
            mThread.IsBackground = true;
            mThread.Start();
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
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("firmware server: " + e.Message);
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string name = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Substring(FirmwarePath.Length));
            string file = Path.GetFullPath(Path.Combine(Folder, name));
            HttpListenerResponse response = context.Response;
            bool inFolder = file.StartsWith(Folder + Path.DirectorySeparatorChar, StringComparison.Ordinal);
            if (context.Request.HttpMethod == "GET" && inFolder && File.Exists(file))
            {
                byte[] body = File.ReadAllBytes(file);
                response.StatusCode = 200;
                response.ContentType = "application/octet-stream";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            else
            {
                response.StatusCode = 404;
            }
            Console.Error.WriteLine("firmware server: " + context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + response.StatusCode);
            response.Close();
        }

        public void Dispose()
        {
            mListener.Close();
        }
    }
}
