// Stand-in for the engine's built-in components that the scripts use: the legacy GUI elements
// (placed in viewport units by their transform, on one 1280x720 screen), the animator (it records
// the state it is told to play) and audio (nothing is heard).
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

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
