using System;
using System.Collections;
using Base.TOOL;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.LAB.Virtual
{
    /// <summary>
    /// Downloads a program file the page names: its text on success, else the response code (0 when
    /// nothing answered within the time-out).
    /// </summary>
    public class DspDownloadHandler
    {
        private const int kTimeoutSeconds = 10;

        public void DownloadDsp(string url, Action<string> onDownloaded, Action<long> onFailed)
        {
            U3DSingleton<VirtualControlManager>.Instance.StartCoroutine(Download(url, onDownloaded, onFailed));
        }

        private IEnumerator Download(string url, Action<string> onDownloaded, Action<long> onFailed)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                request.timeout = kTimeoutSeconds;
                yield return request.SendWebRequest();
                if (request.isNetworkError || request.isHttpError)
                {
                    onFailed(request.responseCode);
                }
                else
                {
                    onDownloaded(request.downloadHandler.text);
                }
            }
        }
    }
}
