// Stand-in for the engine's UI canvas: a plain holder here.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }

        public static void ForceUpdateCanvases()
        {
        }
    }
}
