// Stand-in for the web view plug-in: no page is drawn here. A URL is loaded with a real GET and
// printed for the host ("webview: URL", and the error of a failed load), and the host's
// `page NAME TEXT` hands a message to the page's callback, as a click in the page would send it.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> onMessage;

    public string url { get; private set; }
    public bool visible { get; private set; }

    public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null,
        Action<string> httpErr = null, Action<string> ld = null, bool enableWKWebView = false, bool separated = false,
        Action<string> started = null)
    {
        onMessage = cb;
    }

    public void LoadURL(string url)
    {
        this.url = url;
        string error = new WWW(url).error;
        Engine.Output.WriteLine("webview: " + url + (string.IsNullOrEmpty(error) ? string.Empty : " (" + error + ")"));
    }

    // The page runs no script here.
    public void EvaluateJS(string js)
    {
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
    }

    public void SetVisibility(bool v)
    {
        visible = v;
    }

    // The host's side: a message from the page.
    public void Message(string text)
    {
        onMessage?.Invoke(text);
    }
}
