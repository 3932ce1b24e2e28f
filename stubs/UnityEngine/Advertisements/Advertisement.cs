// Stand-in for Unity's engine: Unity Ads. Initialized and ready; an ad shown plays to the end at once.
// SetReady is the host's side (a test may make ads unavailable).
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static bool ready = true;

        public static bool isInitialized { get { return true; } }

        public static bool IsReady()
        {
            return ready;
        }

        public static void SetReady(bool value)
        {
            ready = value;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = ready ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("Unity Ads: ad " + (placementId ?? "default") + " " + result);
            if (options != null && options.resultCallback != null) {
                options.resultCallback(result);
            }
        }
    }
}
