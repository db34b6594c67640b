// Stand-in for the Unity engine's web requests: real HTTP, performed synchronously.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;

namespace UnityEngine.Networking
{
    /// <summary>
    /// The request runs to its end inside SendWebRequest, so isDone is true when it returns and a
    /// coroutine that yields the operation goes on next frame. Only loopback hosts (localhost,
    /// 127.0.0.0/8, ::1) and file:// URLs are reached: any other host fails as Unity reports an
    /// unresolvable host, without a look-up, so no run or test sends traffic off this machine.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private const int DefaultTimeout = 30;
        private const int RedirectLimit = 32;

        private static readonly HttpClient sClient = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            UseCookies = false,
            AllowAutoRedirect = false,
            AutomaticDecompression = DecompressionMethods.All,
        })
        {
            Timeout = Timeout.InfiniteTimeSpan,
        };

        private readonly Dictionary<string, string> mRequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> mResponseHeaders;
        private bool mSent;

        public UnityWebRequest()
        {
            method = kHttpVerbGET;
        }

        public UnityWebRequest(string url) : this(url, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>Seconds; 0 means the stand-in's default of 30 s.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public ulong downloadedBytes { get; private set; }
        public float downloadProgress { get { return isDone ? 1f : (mSent ? 0f : -1f); } }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        /// <summary>The string is sent as it is, as a form body.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            // Unlike Unity, which URL-encodes this string before sending it, this stub sends the
            // string's UTF-8 bytes unchanged.
            return PostForm(uri, string.IsNullOrEmpty(postData) ? null : System.Text.Encoding.UTF8.GetBytes(postData));
        }

        /// <summary>The fields are sent url-encoded (k1=v1&amp;k2=v2); null or empty sends no body.</summary>
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            byte[] body = null;
            if (formFields != null && formFields.Count > 0)
            {
                var parts = new List<string>();
                foreach (var kvp in formFields)
                {
                    parts.Add(Uri.EscapeDataString(kvp.Key ?? "") + "=" + Uri.EscapeDataString(kvp.Value ?? ""));
                }
                body = System.Text.Encoding.UTF8.GetBytes(string.Join("&", parts));
            }
            return PostForm(uri, body);
        }

        private static UnityWebRequest PostForm(string uri, byte[] body)
        {
            UploadHandler upload = null;
            if (body != null)
            {
                upload = new UploadHandlerRaw(body);
                upload.contentType = "application/x-www-form-urlencoded";
            }
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            }
            if (mSent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify request headers");
            }
            mRequestHeaders[name] = value;
        }

        public string GetRequestHeader(string name)
        {
            string value;
            return mRequestHeaders.TryGetValue(name, out value) ? value : null;
        }

        public string GetResponseHeader(string name)
        {
            string value;
            return mResponseHeaders != null && mResponseHeaders.TryGetValue(name, out value) ? value : null;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return mResponseHeaders;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (mSent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            }
            mSent = true;
            Perform();
            isDone = true;
            if (downloadHandler != null)
            {
                downloadHandler.Complete();
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        public void Dispose()
        {
            if (downloadHandler != null)
            {
                downloadHandler.Dispose();
            }
            if (uploadHandler != null)
            {
                uploadHandler.Dispose();
            }
        }

        private void Perform()
        {
            Uri uri;
            if (!TryMakeUri(url, out uri))
            {
                FailNetwork("Malformed URL");
                return;
            }
            if (uri.IsFile)
            {
                PerformFile(uri.LocalPath);
                return;
            }
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                FailNetwork("Unsupported Protocol");
                return;
            }

            // In Unity a timeout of 0 means the request has no time limit, but this stub puts a
            // 30-second limit on it.
            int seconds = timeout > 0 ? timeout : DefaultTimeout;
            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(seconds)))
            {
                string verb = string.IsNullOrEmpty(method) ? kHttpVerbGET : method.ToUpperInvariant();
                for (int redirects = 0; ; redirects++)
                {
                    if (!IsLoopback(uri))
                    {
                        FailNetwork("Cannot resolve destination host");
                        return;
                    }
                    HttpResponseMessage response;
                    try
                    {
                        response = sClient.Send(BuildMessage(uri, verb), HttpCompletionOption.ResponseContentRead, cts.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        FailNetwork("Request timeout");
                        return;
                    }
                    catch (HttpRequestException e)
                    {
                        FailNetwork(e.InnerException is System.Net.Sockets.SocketException ? "Cannot connect to destination host" : "Unknown Error");
                        return;
                    }
                    using (response)
                    {
                        int code = (int)response.StatusCode;
                        Uri location = response.Headers.Location;
                        if (code >= 300 && code < 400 && code != 304 && location != null && redirects < RedirectLimit)
                        {
                            uri = location.IsAbsoluteUri ? location : new Uri(uri, location);
                            if (code == 303 || ((code == 301 || code == 302) && verb == kHttpVerbPOST))
                            {
                                verb = kHttpVerbGET;
                            }
                            continue;
                        }
                        if (code >= 300 && code < 400 && code != 304 && location != null)
                        {
                            FailNetwork("Redirect limit exceeded");
                            return;
                        }
                        ReadResponse(response);
                        return;
                    }
                }
            }
        }

        private HttpRequestMessage BuildMessage(Uri uri, string verb)
        {
            var message = new HttpRequestMessage(new HttpMethod(verb), uri);
            byte[] body = verb != kHttpVerbGET && verb != "HEAD" && uploadHandler != null ? uploadHandler.data : null;
            bool wantsContent = body != null || mRequestHeaders.ContainsKey("Content-Type");
            if (wantsContent)
            {
                message.Content = new ByteArrayContent(body ?? new byte[0]);
                string contentType = GetRequestHeader("Content-Type") ?? (uploadHandler != null ? uploadHandler.contentType : null);
                if (!string.IsNullOrEmpty(contentType))
                {
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
            }
            foreach (var kvp in mRequestHeaders)
            {
                if (string.Equals(kvp.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (!message.Headers.TryAddWithoutValidation(kvp.Key, kvp.Value) && message.Content != null)
                {
                    message.Content.Headers.TryAddWithoutValidation(kvp.Key, kvp.Value);
                }
            }
            return message;
        }

        private void ReadResponse(HttpResponseMessage response)
        {
            responseCode = (int)response.StatusCode;
            mResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var header in response.Headers)
            {
                mResponseHeaders[header.Key] = string.Join(", ", header.Value);
            }
            foreach (var header in response.Content.Headers)
            {
                mResponseHeaders[header.Key] = string.Join(", ", header.Value);
            }
            var body = new MemoryStream();
            response.Content.ReadAsStream().CopyTo(body);
            Deliver(body.ToArray(), response.Content.Headers.ContentType != null ? response.Content.Headers.ContentType.CharSet : null);
            if (responseCode >= 400)
            {
                isHttpError = true;
                error = "HTTP/1.1 " + responseCode + " " + (response.ReasonPhrase ?? "");
            }
        }

        private void PerformFile(string path)
        {
            if (!File.Exists(path))
            {
                FailNetwork("Cannot connect to destination host");
                return;
            }
            responseCode = 200;
            Deliver(File.ReadAllBytes(path), null);
        }

        private void Deliver(byte[] body, string charset)
        {
            downloadedBytes = (ulong)body.Length;
            if (downloadHandler != null)
            {
                downloadHandler.Receive(body, charset);
            }
        }

        private void FailNetwork(string message)
        {
            isNetworkError = true;
            error = message;
            responseCode = 0;
        }

        private static bool TryMakeUri(string text, out Uri uri)
        {
            uri = null;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            if (Path.IsPathRooted(text) && !text.Contains("://"))
            {
                uri = new Uri(Path.GetFullPath(text));
                return true;
            }
            return Uri.TryCreate(text, UriKind.Absolute, out uri);
        }

        private static bool IsLoopback(Uri uri)
        {
            IPAddress address;
            if (string.Equals(uri.Host, "localhost", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return IPAddress.TryParse(uri.IdnHost.Trim('[', ']'), out address) && IPAddress.IsLoopback(address);
        }
    }

    /// <summary>Already done when SendWebRequest returns it.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
            SetDone();
        }

        public UnityWebRequest webRequest { get; private set; }
    }
}
