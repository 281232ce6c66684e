// Stand-in for the engine's networking namespace. No script in the build calls it yet; its main
// class is here for the scripts that import the namespace.
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
    }
}
