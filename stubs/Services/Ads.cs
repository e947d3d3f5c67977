// Stand-in for the ad service: it shows no video and reports the result that the host sets for the viewer.
using System;
using System.Collections.Generic;

namespace Ads
{
    public enum ShowResult
    {
        Finished,
        Skipped,
        Failed
    }

    public static class AdService
    {
        public static bool VideoReady = true;
        public static ShowResult ViewerResult = ShowResult.Finished;
        public static readonly List<string> ShownPlacements = new List<string>();

        public static bool IsReady(string placementId)
        {
            return VideoReady;
        }

        public static void Show(string placementId, Action<ShowResult> callback)
        {
            if (!VideoReady)
            {
                callback(ShowResult.Failed);
                return;
            }
            ShownPlacements.Add(placementId);
            callback(ViewerResult);
        }
    }
}
