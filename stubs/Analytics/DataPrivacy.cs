// Stands in for Unity Analytics' DataPrivacy plugin: the privacy page URL comes from StandInSettings.PrivacyUrl; nobody has opted out.
using System;

namespace UnityEngine.Analytics
{
    public static class DataPrivacy
    {
        public static void FetchPrivacyUrl(Action<string> success, Action<string> failure = null)
        {
            if (!string.IsNullOrEmpty(StandInSettings.PrivacyUrl))
                success(StandInSettings.PrivacyUrl);
            else if (failure != null)
                failure("The privacy service gave no URL");
        }

        public static void FetchOptOutStatus(Action<bool> optOutAction = null)
        {
            if (optOutAction != null)
                optOutAction(false);
        }
    }
}
