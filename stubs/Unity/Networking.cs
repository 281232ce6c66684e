// Stand-in for the engine's networking namespace: a web request is the WWW stand-in's real GET
// (or file read), done at the next frame; a texture request's content is that WWW's texture, an
// audio clip request's content the clip of that WWW's WAV file.
namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN,
        MPEG,
        WAV
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal WWW www;

        public byte[] data { get { return www == null ? null : www.bytes; } }
        public string text { get { return www == null ? null : www.text; } }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public static Texture2D GetContent(UnityWebRequest request)
        {
            return request.downloadHandler.www.texture;
        }
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        public bool compressed { get; set; }

        public static AudioClip GetContent(UnityWebRequest request)
        {
            return AudioClip.FromWav(request.url, request.downloadHandler.www.bytes);
        }
    }

    public class UnityWebRequestAsyncOperation : YieldInstruction
    {
        internal WWW www;

        public bool isDone { get { return www.isDone; } }
    }

    public class UnityWebRequest : System.IDisposable
    {
        public UnityWebRequest(string url) : this(url, new DownloadHandler())
        {
        }

        internal UnityWebRequest(string url, DownloadHandler handler)
        {
            this.url = url;
            downloadHandler = handler;
        }

        public string url { get; private set; }
        public DownloadHandler downloadHandler { get; protected set; }
        public string error { get { return downloadHandler.www == null ? null : downloadHandler.www.error; } }
        public bool isNetworkError { get { return error != null && !error.StartsWith("4") && !error.StartsWith("5"); } }
        public bool isHttpError { get { return error != null && (error.StartsWith("4") || error.StartsWith("5")); } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            downloadHandler.www = new WWW(url);
            return new UnityWebRequestAsyncOperation { www = downloadHandler.www };
        }

        /// <summary>
        /// Unity's Abort stops a request that is in progress; this stub's Abort does nothing, and
        /// the WWW keeps running.
        /// </summary>
        public void Abort()
        {
        }

        public void Dispose()
        {
        }
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// The audioType argument is ignored, and the clip is always decoded as WAV bytes, whereas
        /// Unity uses audioType to choose how the download is decoded.
        /// </summary>
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, new DownloadHandlerAudioClip());
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri);
        }
    }
}
