// Stands in for Unity Ads (legacy API): a placement is ready when there is internet, and its ad ends on the next frame as StandInSettings.AdResult says (Finished, Skipped, Failed, NotReady).
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId)
        {
            return StandInSettings.AdResult != "NotReady" && Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = ShowResult.Finished;
            if (!IsReady(placementId) || StandInSettings.AdResult == "Failed")
                result = ShowResult.Failed;
            else if (StandInSettings.AdResult == "Skipped")
                result = ShowResult.Skipped;

            Debug.Log("Ad '" + placementId + "' shown: " + result);
            if (showOptions != null && showOptions.resultCallback != null)
                StandInFrame.Later(() => showOptions.resultCallback(result));
        }
    }
}
