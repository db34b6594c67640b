/*
 * Thin wrapper around a PcWebViewObject created for the given name and parent. Each call is
 * forwarded unchanged, and the plug-in object is exposed for handlers that answer the page
 * directly.
 */
using System;
using UnityEngine;

namespace COMMON
{
    public class BRIRERELWebViewObject
    {
        /// <summary>
        /// Created in the constructor and never replaced, so every member forwards to the same
        /// instance.
        /// </summary>
        private PcWebViewObject m_webViewObject;
        public BRIRERELWebViewObject(string name, RectTransform pParent)
        {
            this.m_webViewObject = new PcWebViewObject(name, pParent);
        }

        /// <summary>
        /// The plug-in object, for the page message handlers that answer the page themselves.
        /// </summary>
        public WebViewObject WebViewObject
        {
            get { return m_webViewObject.WebViewObject; }
        }

        /// <summary>
        /// Passes all callbacks and options through as given; by default the view is transparent
        /// and has no callbacks.
        /// </summary>
        public void Init(Action<string> cb = null, bool transparent = true, string ua = "", Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false)
        {
            m_webViewObject.Init(cb, transparent, ua, err, ld, enableWKWebView);
        }

        public void SetMargins(int left, int top, int right, int bottom)
        {
            m_webViewObject.SetMargins(left, top, right, bottom);
        }

        public void SetVisibility(bool v)
        {
            m_webViewObject.SetVisibility(v);
        }

        public bool GetVisibility()
        {
            return m_webViewObject.GetVisibility();
        }

        public void LoadURL(string url)
        {
            m_webViewObject.LoadURL(url);
        }

        public void LoadHTML(string html, string baseUrl)
        {
            m_webViewObject.LoadHTML(html, baseUrl);
        }

        public void EvaluateJS(string js)
        {
            m_webViewObject.EvaluateJS(js);
        }

        /// <summary>
        /// Moves the view's game object under the new parent, then resets all four margins to zero.
        /// </summary>
        public void SetParent(RectTransform webviewParent)
        {
            m_webViewObject.gameObject.transform.SetParent(webviewParent);
            m_webViewObject.SetMargins(0, 0, 0, 0);
        }
    }

}
