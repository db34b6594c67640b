// Stand-in for the web-view plug-in (WebViewObject): records the page it is told to load and the JS it
// is asked to run, and lets the host or a test deliver a message as the page would.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A web view without a browser. LoadURL / LoadHTML record the page and report it loaded on the next
/// frame (the page stands in as loaded); EvaluateJS records each script; SendMessageFromPage hands a
/// message to the Init callback as the page's script would.
/// </summary>
public class WebViewObject : MonoBehaviour
{
    private Action<string> mOnMessage;
    private Action<string> mOnError;
    private Action<string> mOnLoaded;
    private readonly List<string> mEvaluatedJS = new List<string>();
    private string mPendingLoad;
    private bool mVisible;

    /// <summary>The page last loaded (a URL, or the base URL of HTML loaded as text).</summary>
    public string Url { get; private set; }

    /// <summary>The HTML last loaded as text, or null.</summary>
    public string Html { get; private set; }

    /// <summary>The margins last set: left, top, right, bottom.</summary>
    public int[] Margins { get; private set; } = new int[4];

    /// <summary>Every script the app asked the page to run, oldest first.</summary>
    public IReadOnlyList<string> EvaluatedJS
    {
        get { return mEvaluatedJS.ToArray(); }
    }

    public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false)
    {
        mOnMessage = cb;
        mOnError = err;
        mOnLoaded = ld;
    }

    public void LoadURL(string url)
    {
        Url = url;
        Html = null;
        mPendingLoad = url;
    }

    public void LoadHTML(string html, string baseUrl)
    {
        Url = baseUrl;
        Html = html;
        mPendingLoad = baseUrl;
    }

    public void EvaluateJS(string js)
    {
        mEvaluatedJS.Add(js);
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        Margins = new[] { left, top, right, bottom };
    }

    public void SetVisibility(bool v)
    {
        mVisible = v;
    }

    public bool GetVisibility()
    {
        return mVisible;
    }

    /// <summary>A message from the page's script (what it passes to the app's bridge).</summary>
    public void SendMessageFromPage(string message)
    {
        if (mOnMessage != null)
        {
            mOnMessage(message);
        }
    }

    /// <summary>The page fails to load, as the plug-in reports it.</summary>
    public void FailLoad(string error)
    {
        mPendingLoad = null;
        if (mOnError != null)
        {
            mOnError(error);
        }
    }

    public void ClearEvaluatedJS()
    {
        mEvaluatedJS.Clear();
    }

    private void Update()
    {
        if (mPendingLoad == null)
        {
            return;
        }
        string loaded = mPendingLoad;
        mPendingLoad = null;
        if (mOnLoaded != null)
        {
            mOnLoaded(loaded);
        }
    }
}
