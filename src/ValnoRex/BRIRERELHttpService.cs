/*
 * Sends a form POST to a fixed URL on a coroutine and reports the outcome through OnHttpCompleted,
 * with an error kind and either the response text or an error message. Start begins a request only
 * when none is running. Stop cancels the request and reports RequestCanceled. Destroy cancels
 * without reporting and deletes the coroutine host named after the shared counter.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace ValnoRex
{
    public class BRIRERELHttpService
    {
        private static int mServiceId;
        private string mUrl;
        private Coroutine mCoroutine;
        private Base.TOOL.CoroutineTool mCoroutineTool;

        public Action<BRIRERELHttpService, BRIRERELHttpError, string> OnHttpCompleted;

        public BRIRERELHttpService(string url)
        {
            this.Method = "POST";
            // Example: the third service created is named BRIRERELHttpService2.
            int serviceId = mServiceId++;
            string name = string.Format("{0}{1}", "BRIRERELHttpService", serviceId);
            mCoroutineTool = Base.TOOL.CoroutineTool.CreateCoroutineTool(name);
            mUrl = url;
        }

        public bool IsRunning
        {
            get { return mCoroutine != null; }
        }

        public string ContentType
        {
            get;
            set;
        }

        public string Signature
        {
            get;set;
        }

        public string Method
        {
            get;set;
        }

        public string Tag
        {
            get;
            set;
        }

        public Dictionary<string,string> SendParams
        {
            get;
            set;
        }

        public void Start()
        {
            if (mCoroutine == null)
            {
                mCoroutine = mCoroutineTool.StartCoroutine(SendCoroutine());
            }
        }

        /// <summary>
        /// Cancellation is reported through OnHttpCompleted, whereas Destroy stops the request
        /// without any callback.
        /// </summary>
        public void Stop()
        {
            if(mCoroutine != null)
            {
                mCoroutineTool.StopCoroutine(mCoroutine);
                mCoroutine = null;
                OnSendFinishedWithResult(BRIRERELHttpError.RequestCanceled, "Service Canceled");
            }
        }
        public void Destroy()
        {
            if (mCoroutine != null)
            {
                mCoroutineTool.StopCoroutine(mCoroutine);
                mCoroutine = null;
            }

            Base.TOOL.CoroutineTool.DeleteCoroutineTool(mCoroutineTool);
        }

        public void OnSendFinishedWithResult(BRIRERELHttpError error, string message)
        {
            if (OnHttpCompleted != null)
            {
                OnHttpCompleted(this, error, message);
            }
        }

        IEnumerator SendCoroutine()
        {
            // UnityWebRequest.Post form-encodes SendParams; setting ContentType replaces that
            // header's default value. The request times out after 10 seconds.
            UnityWebRequest request = UnityWebRequest.Post(mUrl,SendParams);
            request.timeout = 10;

            if(this.ContentType != null)
            {
                request.SetRequestHeader("Content-Type", this.ContentType);
            }
            if (!string.IsNullOrEmpty(Signature))
            {
                request.SetRequestHeader("Signature",Signature);
            }

            yield return request.SendWebRequest();

            // 500 is tested first, so it is reported as ServerError instead of the generic
            // HttpError.
            if (request.responseCode == 500) //500 internal error
            {
                OnSendFinishedWithResult(BRIRERELHttpError.ServerError, "Server Error.");
            }
            else if(request.isNetworkError)
            {
                OnSendFinishedWithResult(BRIRERELHttpError.NetworkError, request.error);
            }
            else if(request.isHttpError)
            {
                OnSendFinishedWithResult(BRIRERELHttpError.HttpError, request.error);
            }
            else if (request.isDone)
            {
                string result = request.downloadHandler.text;
                Debug.Log("BRIRERELHttpService: Get Result: " + result);
                OnSendFinishedWithResult(BRIRERELHttpError.None, result);
            }
            else
            {
                OnSendFinishedWithResult(BRIRERELHttpError.Unknown, "Unknow Error!");
            }

            // Cleared only after the callback, so inside OnHttpCompleted IsRunning is still true
            // and calling Start there does nothing.
            mCoroutine = null;
        }
    }
}
