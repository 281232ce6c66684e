// Stand-in for the engine's web request: a real HTTP GET (a POST with a form), or a real file read
// for file:// URLs; any other URL fails with an error, as on a device. The request is done at the
// next frame.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        /// <summary>
        /// This ten-second timeout is the stub's own.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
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
                    HttpContent content = null;
                    if (form != null)
                    {
                        content = new ByteArrayContent(form.data);
                        content.Headers.TryAddWithoutValidation("Content-Type", form.headers["Content-Type"]);
                    }
                    // Blocks the calling frame until the whole response has arrived, where Unity's
                    // request runs in the background.
                    using (HttpResponseMessage response = (form == null ? client.GetAsync(url) : client.PostAsync(url, content)).GetAwaiter().GetResult())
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
        public float progress { get { return isDone ? 1f : 0f; } }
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

        // The clip in the downloaded bytes, read as a WAV file whatever the type, as the other clip
        // downloads are.
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            return AudioClip.FromWav(url, bytes);
        }

        int BigEndian(int at)
        {
            return bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];
        }

        /// <summary>
        /// Does nothing here, where Unity's Dispose stops a request that has not finished.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace UnityEngine
{
    using System.Collections.Generic;
    using System.Linq;

    // A form's fields, sent url-encoded, or as multipart form data once it holds a file.
    public class WWWForm
    {
        /// <summary>
        /// Every form here uses this one fixed boundary, where Unity generates a random boundary
        /// for each form.
        /// </summary>
        const string Boundary = "----formBoundary";
        readonly List<KeyValuePair<string, byte[]>> texts = new List<KeyValuePair<string, byte[]>>();
        readonly List<string[]> fileNames = new List<string[]>();
        readonly List<byte[]> files = new List<byte[]>();

        public void AddField(string fieldName, string value, Encoding e)
        {
            texts.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? string.Empty)));
        }

        public void AddField(string fieldName, string value)
        {
            AddField(fieldName, value, Encoding.UTF8);
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            fileNames.Add(new[] { fieldName, fileName ?? fieldName, mimeType ?? "application/octet-stream" });
            files.Add(contents);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                string type = files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + Boundary;
                return new Dictionary<string, string> { { "Content-Type", type } };
            }
        }

        public byte[] data
        {
            get
            {
                if (files.Count == 0)
                    return Encoding.UTF8.GetBytes(string.Join("&", texts.Select(t => Uri.EscapeDataString(t.Key) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(t.Value)))));
                MemoryStream body = new MemoryStream();
                foreach (var text in texts)
                    Part(body, "form-data; name=\"" + text.Key + "\"", null, text.Value);
                for (int i = 0; i < files.Count; i++)
                    Part(body, "form-data; name=\"" + fileNames[i][0] + "\"; filename=\"" + fileNames[i][1] + "\"", fileNames[i][2], files[i]);
                byte[] end = Encoding.UTF8.GetBytes("--" + Boundary + "--\r\n");
                body.Write(end, 0, end.Length);
                return body.ToArray();
            }
        }

        static void Part(MemoryStream body, string disposition, string type, byte[] content)
        {
            string head = "--" + Boundary + "\r\nContent-Disposition: " + disposition + "\r\n" + (type == null ? string.Empty : "Content-Type: " + type + "\r\n") + "\r\n";
            byte[] headBytes = Encoding.UTF8.GetBytes(head);
            body.Write(headBytes, 0, headBytes.Length);
            body.Write(content, 0, content.Length);
            body.Write(new byte[] { 13, 10 }, 0, 2);
        }
    }
}
