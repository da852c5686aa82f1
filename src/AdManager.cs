/*
 * Shows Unity Ads placements through one static entry point. ShowAd stores the caller's callback
 * in a shared field and reports failure at once if the placement isn't ready. Otherwise it shows
 * the ad, and HandleShowResult turns the outcome into a success flag and error text for that
 * stored callback.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager
{   
    public static string skippable = "video";
    public static string unskippable = "rewardedVideo";

    public delegate void AdCallback(bool success, string error);
    public static AdCallback finishedCallback;

	public static void ShowAd(string adType, AdCallback callback)
    {
        // Only one callback is held, so a second ShowAd before the first ad finishes replaces it,
        // and both results reach the newer callback.
        finishedCallback = callback;

        if (!Advertisement.IsReady(adType))
        {
            Debug.Log(string.Format("Ads not ready for placement"));
            finishedCallback.Invoke(false, "Ad not ready");
            return;
        }

        var options = new ShowOptions { resultCallback = HandleShowResult };
        
        Advertisement.Show(adType, options);
    }

    private static void HandleShowResult(ShowResult result) {
    	bool success = false;
    	string error = string.Empty;
    	
        // Finished gives (true, empty string); Skipped and Failed give false with their own
        // message.
        switch (result) {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                success = true;
                break;
            
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                error = "Skipped ad";
                break;
            
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                error = "Failed to show";
                break;
        }
        
        finishedCallback.Invoke(success, error);
    }
}
