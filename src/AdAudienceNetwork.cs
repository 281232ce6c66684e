/*
 * Wraps one Audience Network rewarded video so other code can load it, poll whether it is ready
 * and show it with a callback for when it closes. LoadRewardedVideo creates a fresh ad object and
 * wires its events, and the load event sets isLoaded. ShowRewardedVideo stores the callback and
 * clears isLoaded. The close event runs that callback and disposes the ad, so the next showing
 * needs another LoadRewardedVideo call.
 */
using AudienceNetwork;
using UnityEngine;
using UnityEngine.UI;

public class AdAudienceNetwork : MonoBehaviour
{
	/// <summary>
	/// Replaced on every LoadRewardedVideo call and disposed when the ad closes or the component is
	/// destroyed.
	/// </summary>
	RewardedVideoAd rewardedVideoAd;

	bool isLoaded;
    bool didClose;

    public delegate void AudienceNetWorkCallback();
    AudienceNetWorkCallback CallBackFunction;

    public void LoadRewardedVideo(string placement)
    {
        rewardedVideoAd = new RewardedVideoAd(placement);
        // Registering with this GameObject ties the ad to the component that owns it.
        rewardedVideoAd.Register(gameObject);

        rewardedVideoAd.RewardedVideoAdDidLoad = delegate ()
        {
            Debug.Log("RewardedVideo ad loaded.");
            // isLoaded is the only gate ShowRewardedVideo checks; didClose is reset so a new
            // showing can be told apart from the last one.
            isLoaded = true;
            didClose = false;
        };

        rewardedVideoAd.RewardedVideoAdDidFailWithError = delegate (string error)
        {
            Debug.Log("RewardedVideo ad failed to load: " + error);
        };

        rewardedVideoAd.RewardedVideoAdWillLogImpression = delegate ()
        {
            Debug.Log("RewardedVideo ad logged impression.");
        };

        rewardedVideoAd.RewardedVideoAdDidClick = delegate ()
        {
            Debug.Log("RewardedVideo ad clicked.");
        };

        rewardedVideoAd.RewardedVideoAdDidClose = delegate ()
        {
            Debug.Log("RewardedVideo ad did close.");
            // Set before the callback so the Activity-destroyed handler knows this close was
            // normal.
            didClose = true;

            // Hands control back to whoever called ShowRewardedVideo, which reloads or picks
            // another network from there.
            CallBackFunction();

            if (rewardedVideoAd != null)
            {
                rewardedVideoAd.Dispose();
            }
        };
        rewardedVideoAd.RewardedVideoAdActivityDestroyed = delegate ()
        {
            // Logs only when the Activity went away without a close event first.
            if (!didClose)
            {
                Debug.Log("RewardedVideo ad Activity destroyed without being closed first.");
                Debug.Log("Allowing other scenes to load...");
            }
        };

        // The load runs asynchronously; IsReady stays false until RewardedVideoAdDidLoad fires.
        rewardedVideoAd.LoadAd();
    }
    
    public bool IsReady()
    {
        // The && short-circuit means IsValid is never called while isLoaded is false, which
        // includes before any ad object exists.
        return isLoaded && rewardedVideoAd.IsValid();
       
    }
    
    public void ShowRewardedVideo(AudienceNetWorkCallback callback)
    {
        if (isLoaded)
        {
            this.CallBackFunction = callback;
            rewardedVideoAd.Show();
            // Cleared at once so repeated calls cannot show the same ad twice before a reload.
            isLoaded = false;
        }
    }

    void OnDestroy()
    {
        if (rewardedVideoAd != null)
        {
            rewardedVideoAd.Dispose();
        }
        Debug.Log("Removing Rewarded video ad.");
    }
}
