// Stand-in for the Facebook SDK. No script in the build calls it yet; its namespace and main class
// are here for the scripts that import them.
namespace Facebook.Unity
{
    public static class FB
    {
    }
}
