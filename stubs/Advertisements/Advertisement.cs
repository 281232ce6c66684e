// Stand-in for the engine's ads library: ads are supported here and initialise at once; an ad is
// ready once initialised, unless the ADS_NO_FILL setting is set (no ad to show), and a shown ad
// finishes at the next frame.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            isInitialized = true;
        }

        public static bool IsReady()
        {
            return isInitialized && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ADS_NO_FILL"));
        }

        public static void Show(string placementId, ShowOptions options)
        {
            Engine.Later(0f, () => options.resultCallback?.Invoke(IsReady() ? ShowResult.Finished : ShowResult.Failed));
        }
    }
}
