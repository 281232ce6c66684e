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

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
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
