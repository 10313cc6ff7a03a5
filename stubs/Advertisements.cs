// Stand-in for the ad service (UnityEngine.Advertisements). No ad is shown: once initialized it is
// ready, and Show reports at once the result that the viewer chose (the host's `ad` command or a
// test sets it; Finished unless told otherwise, for the next ad only). Told null, no ad is loaded
// until it is told otherwise.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool initialized;
        /// <summary>What the viewer of the next ad does.</summary>
        public static ShowResult? nextResult = ShowResult.Finished;

        public static bool isShowing => false;

        public static void Initialize(string gameId, bool testMode) => initialized = true;

        public static bool IsReady(string placementId) => initialized && nextResult != null;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = nextResult.Value;
            nextResult = ShowResult.Finished;
            Debug.Log("ad: " + result);
            showOptions.resultCallback(result);
        }
    }
}
