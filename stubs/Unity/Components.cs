// Stand-in for the engine's built-in components that the scripts use: the legacy GUI elements
// (placed in viewport units by their transform, on one 1280x720 screen), the animator (it records
// the state it is told to play) and audio (clips from WAV files, played in game time; nothing is
// heard).
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    // A texture's pixels, row 0 at the bottom, written by the scripts and encoded as a PNG file.
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        Color[] Pixels { get { return pixels ?? (pixels = new Color[width * height]); } }

        public void SetPixels(Color[] colors, int miplevel)
        {
            Array.Copy(colors, Pixels, Pixels.Length);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < width && y >= 0 && y < height)
                Pixels[y * width + x] = color;
        }

        public void Apply()
        {
        }

        // RGBA, 8 bits a channel, rows from the top, unfiltered, in one zlib stream.
        public byte[] EncodeToPNG()
        {
            System.IO.MemoryStream raw = new System.IO.MemoryStream();
            using (System.IO.Compression.ZLibStream zlib = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Fastest, true))
                for (int y = height - 1; y >= 0; y--)
                {
                    zlib.WriteByte(0);
                    for (int x = 0; x < width; x++)
                    {
                        Color c = Pixels[y * width + x];
                        foreach (float channel in new[] { c.r, c.g, c.b, c.a })
                            zlib.WriteByte((byte)Math.Round(Math.Clamp(channel, 0f, 1f) * 255f));
                    }
                }
            System.IO.MemoryStream png = new System.IO.MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, width);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(System.IO.MemoryStream png, string type, byte[] data)
        {
            byte[] typed = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, typed, 0);
            data.CopyTo(typed, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            byte[] number = new byte[4];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            png.Write(number, 0, 4);
            png.Write(typed, 0, typed.Length);
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            png.Write(number, 0, 4);
        }
    }

    public class Sprite : Object
    {
    }

    public class GUITexture : Behaviour
    {
        public Texture texture { get; set; }
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        // The screen rectangle: centred on the transform's viewport position, sized by its scale
        // as a fraction of the screen.
        public Rect GetScreenRect()
        {
            Vector3 p = transform.position;
            Vector3 s = transform.lossyScale;
            float w = s.x * Screen.width;
            float h = s.y * Screen.height;
            return new Rect(p.x * Screen.width - w / 2f, p.y * Screen.height - h / 2f, w, h);
        }

        public bool HitTest(Vector3 screenPosition)
        {
            return GetScreenRect().Contains(screenPosition);
        }
    }

    public class GUIText : Behaviour
    {
        public string text { get; set; } = string.Empty;
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class Animator : Behaviour
    {
        public string state { get; private set; }

        public void Play(string stateName)
        {
            state = stateName;
        }
    }

    public enum AudioDataLoadState
    {
        Unloaded,
        Loading,
        Loaded,
        Failed
    }

    // A clip's format and length, read from a WAV file's header; no samples are kept.
    public class AudioClip : Object
    {
        public int frequency { get; private set; }
        public int channels { get; private set; }
        public int samples { get; private set; }
        public float length { get { return frequency == 0 ? 0f : (float)samples / frequency; } }
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
        // The interleaved samples of a 16-bit clip, -1..1.
        float[] data = new float[0];

        // Copies samples from the frame offsetSamples on; past the end is silence.
        public bool GetData(float[] buffer, int offsetSamples)
        {
            int from = offsetSamples * channels;
            for (int i = 0; i < buffer.Length; i++)
                buffer[i] = from + i >= 0 && from + i < data.Length ? data[from + i] : 0f;
            return true;
        }

        internal static AudioClip FromWav(string name, byte[] wav)
        {
            AudioClip clip = new AudioClip { name = name };
            int bits = 16;
            for (int at = 12; at + 8 <= wav.Length; at += 8 + BitConverter.ToInt32(wav, at + 4))
            {
                string chunk = System.Text.Encoding.ASCII.GetString(wav, at, 4);
                if (chunk == "fmt ")
                {
                    clip.channels = BitConverter.ToInt16(wav, at + 10);
                    clip.frequency = BitConverter.ToInt32(wav, at + 12);
                    bits = BitConverter.ToInt16(wav, at + 22);
                }
                else if (chunk == "data")
                {
                    clip.samples = BitConverter.ToInt32(wav, at + 4) / (bits / 8 * Math.Max(1, clip.channels));
                    if (bits == 16)
                    {
                        clip.data = new float[Math.Min(BitConverter.ToInt32(wav, at + 4), wav.Length - at - 8) / 2];
                        for (int i = 0; i < clip.data.Length; i++)
                            clip.data[i] = BitConverter.ToInt16(wav, at + 8 + 2 * i) / 32768f;
                    }
                }
            }
            return clip;
        }
    }

    // Plays a clip in game time: the position runs on from where it was last set while playing, and
    // playing stops at the clip's end. Pause keeps the position, Stop rewinds.
    public class AudioSource : Behaviour
    {
        bool playing;
        float position;
        float since;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;

        public bool isPlaying
        {
            get
            {
                if (playing && position + Engine.time - since >= clip.length)
                {
                    playing = false;
                    position = 0f;
                }
                return playing;
            }
        }

        public float time
        {
            get { return isPlaying ? position + Engine.time - since : position; }
            set
            {
                position = value;
                since = Engine.time;
            }
        }

        public int timeSamples { get { return clip == null ? 0 : (int)(time * clip.frequency); } }

        // Plays from the paused position, or restarts a clip that is playing.
        public void Play()
        {
            if (clip == null)
                return;
            if (isPlaying)
                position = 0f;
            playing = true;
            since = Engine.time;
        }

        public void Pause()
        {
            position = time;
            playing = false;
        }

        public void Stop()
        {
            playing = false;
            position = 0f;
        }
    }
}
