// Stand-in for the DOTween tweening library. No script in the build calls it yet; its namespace
// and main class are here for the scripts that import them.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
