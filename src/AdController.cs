/*
 * Picks which ad network to show next and routes the result back to the caller. Awake starts Unity
 * Ads, Audience Network and the in-house panel, then turns the saved "AdmobConfig" string into
 * weights. PickIndex sets currentIndex: 0 is Unity Ads, 1 is Audience Network and 3 is the panel.
 * IsAdReady may switch currentIndex to whichever network is ready, and ShowAd reads it, so call
 * IsAdReady before ShowAd. After Unity Ads or Audience Network finish, a coroutine reloads where
 * needed and picks again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdController : MonoBehaviour
{
    AdAudienceNetwork adAudienceNetwork;
    AdGfAds adGfAds;

	/// <summary>
	/// 0 means Unity Ads, 1 means Audience Network and 3 means the in-house panel; ShowAd shows
	/// nothing for any other value.
	/// </summary>
	int currentIndex;
	
	string[] splited;
	
	/// <summary>
	/// One weight per config entry. Left empty when the config has no "#", and then PickIndex
	/// returns 0.
	/// </summary>
	float[] probabilities = new float[0];

	/// <summary>
	/// PickIndex only weighs the first this-many entries, so with 2 it can only return index 0 or
	/// 1.
	/// </summary>
	int maxAdvertisementRepeat = 2;
    public delegate void AdCompletionCallback(string placement, bool rewarded);

    AdCompletionCallback CallBackFunction;

    /// <summary>
    /// Default weights of 10 and 90, giving a 0.1 chance for Unity Ads and 0.9 for Audience
    /// Network. A saved PlayerPrefs value replaces them.
    /// </summary>
    string AdmobConfig = "AD-10#AD-90";
    string placement = string.Empty;

    void Awake() {
        AdmobConfig = PlayerPrefs.GetString("AdmobConfig", AdmobConfig);

        if (Advertisement.isSupported && !Advertisement.isInitialized)
        {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
        }

		adAudienceNetwork = gameObject.AddComponent(typeof(AdAudienceNetwork)) as AdAudienceNetwork;
		adAudienceNetwork.LoadRewardedVideo("YOUR_AUDIENCE_NETWORK_PLACEMENT_ID");

        adGfAds = gameObject.AddComponent(typeof(AdGfAds)) as AdGfAds;
        adGfAds.StartBannerLoad();

        // A config without "#" skips parsing, and currentIndex keeps its default of 0.
        if (AdmobConfig.Contains("#"))
        {
            splited = AdmobConfig.Split(new string[] { "#" }, System.StringSplitOptions.None);
            if (splited.Length > 0)
            {
                probabilities = new float[splited.Length];
                int number = 0;
                for (int i = 0; i < splited.Length; i++)
                {
                    // A weight is the number after the network's "AD-" prefix.
                    if (int.TryParse(splited[i].Substring(splited[i].IndexOf('-') + 1), out number))
                    {
                        // "AD-90" becomes 90 / 100 = 0.9. An entry without "-" gives IndexOf -1,
                        // so the whole entry is parsed and "50" becomes 0.5.
                        probabilities[i] = (float)number / 100;
                    }
                    else
                    {
                        // An entry that fails to parse gets weight 0 and can only win as
                        // PickIndex's fallback.
                        probabilities[i] = 0;
                    }
                }

                currentIndex = PickIndex(probabilities);
            }
        }
	}

	/// <summary>
	/// Prefers the network already picked. Otherwise it tries Unity Ads, then Audience Network,
	/// then the panel, and saves the one that is ready into currentIndex for ShowAd. If none is
	/// ready, it returns false and currentIndex stays as it was. Any exception is logged and also
	/// reported as not ready.
	/// </summary>
	public bool IsAdReady() {
        bool isReady = false;

        try
        {
            if (currentIndex == 0 && Advertisement.IsReady())
            {
                isReady = true;
            }
            else if (currentIndex == 1 && adAudienceNetwork.IsReady())
            {
                isReady = true;
            }
            else if(Advertisement.IsReady())
            {
                isReady = true;
                currentIndex = 0;
            }
            else if (adAudienceNetwork.IsReady())
            {
                isReady = true;
                currentIndex = 1;
            }
            else if (adGfAds.IsBannerReady())
            {
                isReady = true;
                currentIndex = 3;
            }
        }
        catch (System.Exception err)
        {
            Debug.Log("Has no ads:" + err);
        }

        return isReady;
    }

    /// <summary>
    /// Stores the callback and placement that the network callbacks report back with, then shows on
    /// the network that currentIndex selects.
    /// </summary>
    public void ShowAd(AdCompletionCallback callback, string placement)
    {
        this.CallBackFunction = callback;
        this.placement = placement;

        if (currentIndex == 0)
            Advertisement.Show(null, new ShowOptions() { resultCallback = AdCallbackUnity });
        if (currentIndex == 1)
            adAudienceNetwork.ShowRewardedVideo(AdCallbackAudienceNetwork);
        if (currentIndex == 3)
            adGfAds.ShowBanner(AdCallbackGfAds);
    }

    private void AdCallbackUnity(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Ad Finished. Rewarding player...");
                break;
            case ShowResult.Skipped:
                Debug.Log("Ad Skipped");
                break;
            case ShowResult.Failed:
                Debug.Log("Ad Failed");
                break;
        }

        // The reward flag is false whatever the ShowResult was; only the in-house panel reports
        // true.
        CallBackFunction(placement, false);

        StartCoroutine(RefreshAdsCoroutine(0));
    }

    void AdCallbackAudienceNetwork()
    {
        CallBackFunction(placement, false);

        // Unlike the panel path, both Unity Ads and Audience Network re-pick the next network
        // after they finish.
        StartCoroutine(RefreshAdsCoroutine(1));
    }

    void AdCallbackGfAds() {
        CallBackFunction(placement, true);
    }

    /// <summary>
    /// Waits half a second, then reloads Audience Network if it was the one shown, because its
    /// close handler disposed the ad. Then it rolls a new currentIndex.
    /// </summary>
    IEnumerator RefreshAdsCoroutine(int index) {
		yield return new WaitForSeconds(0.5f);
		if (index == 1) {
			adAudienceNetwork.LoadRewardedVideo("YOUR_AUDIENCE_NETWORK_PLACEMENT_ID");
		}
		
		currentIndex = PickIndex(probabilities);
	}

    /// <summary>
    /// Weighted random pick over the first maxAdvertisementRepeat weights. With weights [0.1, 0.9]
    /// the total is 1.0; a roll of 0.35 is not below 0.1, leaving 0.25, which is below 0.9, so the
    /// result is 1.
    /// </summary>
    int PickIndex(float[] probabilities)
    {
        float totalWeight = 0;
        int itemIndex = 0;

        foreach (float item in probabilities)
        {
            if (itemIndex < maxAdvertisementRepeat)
                totalWeight += item;

            itemIndex++;
        }

        float value = Random.value * totalWeight;

        for (int i = 0; i < probabilities.Length; i++)
        {
            if (i >= maxAdvertisementRepeat) continue;

            if (value < probabilities[i])
                return i;
            else
                value -= probabilities[i];
        }
        // Reached when the weights are empty or all zero, because then value is 0 and 0 < 0 never
        // holds.
        return 0;
    }
}
