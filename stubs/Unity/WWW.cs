// Stand-in for the engine's web request: a real HTTP GET, or a real file read for file:// URLs;
// any other URL fails with an error, as on a device. The request is done at the next frame.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public WWW(string url)
        {
            this.url = url;
            frame = Engine.frameCount;
            try
            {
                if (url.StartsWith("file://", StringComparison.Ordinal))
                {
                    bytes = File.ReadAllBytes(url.Substring("file://".Length));
                }
                else if (url.StartsWith("http://", StringComparison.Ordinal) || url.StartsWith("https://", StringComparison.Ordinal))
                {
                    using (HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult())
                    {
                        bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        if (!response.IsSuccessStatusCode)
                            error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                else
                {
                    error = "unsupported URL";
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            bytes = bytes ?? new byte[0];
        }

        public string url { get; private set; }
        readonly int frame;

        public bool isDone { get { return Engine.frameCount > frame; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        // The image's size read from a PNG header; any other data gives the engine's 8x8 texture.
        public Texture2D texture
        {
            get
            {
                bool png = bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
                return png ? new Texture2D(BigEndian(16), BigEndian(20)) : new Texture2D(8, 8);
            }
        }

        int BigEndian(int at)
        {
            return bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];
        }

        public void Dispose()
        {
        }
    }
}
