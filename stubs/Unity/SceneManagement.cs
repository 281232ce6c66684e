// Stand-in for the engine's scene manager: the active scene is the one that the host built last.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.SceneName };
        }
    }
}

// The engine's social platforms namespace, which a script imports without using it: its platform
// interface stands in for it.
namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
    }
}
