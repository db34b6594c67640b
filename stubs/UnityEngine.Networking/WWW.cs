// Stand-in for the Unity engine's WWW: a UnityWebRequest run to its end in the constructor.
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>
    /// isDone is true once the constructor returns (so `while (!www.isDone) {}` ends at once).
    /// file:// URLs read the file; http(s) goes only to loopback hosts, as UnityWebRequest.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest mRequest;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            string verb = postData == null ? UnityWebRequest.kHttpVerbGET : UnityWebRequest.kHttpVerbPOST;
            UploadHandler upload = null;
            if (postData != null)
            {
                upload = new UploadHandlerRaw(postData);
                upload.contentType = "application/x-www-form-urlencoded";
            }
            mRequest = new UnityWebRequest(url, verb, new DownloadHandlerBuffer(), upload);
            if (headers != null)
            {
                foreach (var kvp in headers)
                {
                    mRequest.SetRequestHeader(kvp.Key, kvp.Value);
                }
            }
            mRequest.SendWebRequest();
        }

        public bool isDone
        {
            get { return mRequest.isDone; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        /// <summary>Null on success; "404 Not Found" style for an HTTP error; the reason otherwise.</summary>
        public string error
        {
            get
            {
                if (mRequest.isNetworkError)
                {
                    return mRequest.error;
                }
                if (mRequest.isHttpError)
                {
                    return mRequest.error.Substring("HTTP/1.1 ".Length);
                }
                return null;
            }
        }

        public byte[] bytes
        {
            get { return mRequest.isNetworkError ? new byte[0] : mRequest.downloadHandler.data; }
        }

        public string text
        {
            get { return mRequest.isNetworkError ? "" : mRequest.downloadHandler.text; }
        }

        public void Dispose()
        {
            mRequest.Dispose();
        }

        /// <summary>Spaces become '+', other reserved characters %XX (UTF-8).</summary>
        public static string EscapeURL(string s)
        {
            return s == null ? null : WebUtility.UrlEncode(s);
        }

        /// <summary>'+' becomes a space and %XX sequences are decoded as UTF-8.</summary>
        public static string UnEscapeURL(string s)
        {
            return s == null ? null : WebUtility.UrlDecode(s);
        }
    }
}
