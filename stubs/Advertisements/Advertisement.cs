// Stand-in for Unity Ads (UnityEngine.Advertisements): readiness and the show result come from settings, answered on the main thread.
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
        // Settings of the stand-in: whether an ad is ready, and how the viewer ends the next ads.
        public static bool StandInReady = true;
        public static ShowResult StandInResult = ShowResult.Finished;

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId)
        {
            isInitialized = !string.IsNullOrEmpty(gameId);
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && placementId != null && StandInReady;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            var result = IsReady(placementId) ? StandInResult : ShowResult.Failed;
            Debug.Log("Ad shown: " + placementId + " -> " + result);
            EngineHost.Post(() => options?.resultCallback?.Invoke(result));
        }
    }
}
