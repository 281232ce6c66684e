// Stand-in for the engine's video player: a video is prepared at once and its time runs in game
// time while it plays; nothing is shown.
namespace UnityEngine.Video
{
    public delegate void ErrorEventHandler(VideoPlayer source, string message);

    public class VideoPlayer : Behaviour
    {
        bool playing;
        double position;
        float since;

        public event ErrorEventHandler errorReceived;

        public bool isPrepared { get { return true; } }
        public long frame { get; set; }

        public double time
        {
            get { return playing ? position + Engine.time - since : position; }
            set
            {
                position = value;
                since = Engine.time;
            }
        }

        public void Play()
        {
            since = Engine.time;
            playing = true;
        }

        public void Pause()
        {
            position = time;
            playing = false;
        }
    }
}
