/*
 * Wraps the desktop web-view plug-in in a plain object: the constructor builds a GameObject with a
 * RectTransform, places it under the given parent and adds the plug-in component. The wrapper
 * keeps that component for its whole life, and every method hands its arguments to it unchanged.
 * Nothing here enforces an order of calls, so the order Init, then loading, then visibility is
 * left to the callers.
 */
using System;
using UnityEngine;

namespace COMMON
{
    /// <summary>
    /// The desktop web view: a GameObject named after the view, under the given parent, carrying the
    /// web-view plug-in, to which every call is passed.
    /// </summary>
    public class PcWebViewObject
    {
        private readonly WebViewObject mWebViewObject;

        public PcWebViewObject(string name, RectTransform pParent)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            // Passing false keeps the new object's local position, rotation and scale as created,
            // so it sits at the parent's origin in the parent's space instead of keeping a world
            // placement.
            go.transform.SetParent(pParent, false);
            // The only reference kept; the gameObject property reaches the created object through
            // this component.
            mWebViewObject = go.AddComponent<WebViewObject>();
        }

        public GameObject gameObject
        {
            get { return mWebViewObject.gameObject; }
        }

        public WebViewObject WebViewObject
        {
            get { return mWebViewObject; }
        }

        public void Init(Action<string> cb, bool transparent, string ua, Action<string> err, Action<string> ld, bool enableWKWebView)
        {
            mWebViewObject.Init(cb, transparent, ua, err, ld, enableWKWebView);
        }

        public void SetMargins(int left, int top, int right, int bottom)
        {
            mWebViewObject.SetMargins(left, top, right, bottom);
        }

        public void SetVisibility(bool v)
        {
            mWebViewObject.SetVisibility(v);
        }

        public bool GetVisibility()
        {
            return mWebViewObject.GetVisibility();
        }

        public void LoadURL(string url)
        {
            mWebViewObject.LoadURL(url);
        }

        public void LoadHTML(string html, string baseUrl)
        {
            mWebViewObject.LoadHTML(html, baseUrl);
        }

        public void EvaluateJS(string js)
        {
            mWebViewObject.EvaluateJS(js);
        }
    }
}
