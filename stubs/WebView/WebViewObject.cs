// Stand-in for the web view plug-in: no page is drawn here. A URL is loaded with a real GET and
// printed for the host ("webview: URL", and the error of a failed load), and the host's
// `page NAME TEXT` hands a message to the page's callback, as a click in the page would send it.
// A page that loads is reported to the loaded callback in the next frame, as the plug-in does.
// A loaded page plays the part of the video player page too: it says "on" when ready and answers
// the player's commands (load, play, pause, resume, seek, stop, built from the game's hidden
// strings) with the messages that the player page sends, in later frames: the load progress, the
// duration and loaded tags, the play state and, while playing, the position in game time. A
// video's length in seconds is what the site answers for the video's id beside the page.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> onMessage;
    Action<string> onLoaded;
    string loadedUrl;
    readonly Queue<string> sent = new Queue<string>();
    float length = -1f;
    float position;
    bool playing;

    public string url { get; private set; }
    public bool visible { get; private set; }

    public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null,
        Action<string> httpErr = null, Action<string> ld = null, bool enableWKWebView = false, bool separated = false,
        Action<string> started = null)
    {
        onMessage = cb;
        onLoaded = ld;
    }

    public void LoadURL(string url)
    {
        this.url = url;
        string error = new WWW(url).error;
        Engine.Output.WriteLine("webview: " + url + (string.IsNullOrEmpty(error) ? string.Empty : " (" + error + ")"));
        playing = false;
        if (string.IsNullOrEmpty(error))
        {
            loadedUrl = url;
            sent.Enqueue("on");
        }
    }

    static string S(int id)
    {
        return ResourceLoader.GetCachedString(id);
    }

    // The page's player: a video loaded by id, played, paused, resumed, moved, stopped.
    public void EvaluateJS(string js)
    {
        if (js.StartsWith(S(15274), StringComparison.Ordinal))
        {
            string id = js.Substring(S(15274).Length).Split(new[] { S(15271) }, StringSplitOptions.None)[0];
            WWW video = new WWW(new Uri(new Uri(url), Uri.EscapeDataString(id)).ToString());
            if (!string.IsNullOrEmpty(video.error) || !float.TryParse(video.text, NumberStyles.Float, CultureInfo.InvariantCulture, out length))
            {
                sent.Enqueue("OnError");
                return;
            }
            position = 0f;
            string seconds = length.ToString(CultureInfo.InvariantCulture);
            sent.Enqueue("sLoad5");
            sent.Enqueue(S(15088) + seconds);
            sent.Enqueue(S(15021) + seconds);
        }
        else if (length >= 0f && (js == S(15294) || js == S(14914)))
        {
            playing = true;
            sent.Enqueue("isPlaying");
        }
        else if (length >= 0f && js == S(14952))
        {
            playing = false;
            sent.Enqueue("isPaused");
        }
        else if (length >= 0f && js == S(15235))
        {
            playing = false;
            position = 0f;
            sent.Enqueue("isStoped");
        }
        else if (js.StartsWith(S(14972), StringComparison.Ordinal) && js.EndsWith(S(15293), StringComparison.Ordinal))
        {
            string to = js.Substring(S(14972).Length, js.Length - S(14972).Length - S(15293).Length);
            position = Math.Clamp(float.Parse(to, CultureInfo.InvariantCulture), 0f, Math.Max(length, 0f));
        }
    }

    void Update()
    {
        if (loadedUrl != null)
        {
            string loaded = loadedUrl;
            loadedUrl = null;
            onLoaded?.Invoke(loaded);
        }
        if (playing)
        {
            position = Math.Min(position + Time.deltaTime, length);
            sent.Enqueue(position.ToString(CultureInfo.InvariantCulture));
            if (position >= length)
            {
                playing = false;
                sent.Enqueue("isStoped");
            }
        }
        while (sent.Count > 0)
            Message(sent.Dequeue());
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
