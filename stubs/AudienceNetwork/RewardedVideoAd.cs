// Stand-in for the Audience Network rewarded video: a load ends at the next frame, loaded, or
// failed when the ADS_NO_FILL setting is set (no ad to show); a shown ad closes at the next frame.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public delegate void FBRewardedVideoAdBridgeCallback();

    public delegate void FBRewardedVideoAdBridgeErrorCallback(string error);

    public class RewardedVideoAd : IDisposable
    {
        bool loaded;
        bool disposed;

        /// <summary>
        /// The placement id is ignored in this stub, unlike Audience Network, whose ad loads for
        /// that placement.
        /// </summary>
        public RewardedVideoAd(string placementId)
        {
        }

        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidLoad { get; set; }
        public FBRewardedVideoAdBridgeErrorCallback RewardedVideoAdDidFailWithError { get; set; }
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdWillLogImpression { get; set; }
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidClick { get; set; }
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidClose { get; set; }
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdActivityDestroyed { get; set; }

        public void Register(GameObject gameObject)
        {
        }

        public void LoadAd()
        {
            Engine.Later(0f, () =>
            {
                if (disposed)
                    return;
                loaded = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ADS_NO_FILL"));
                if (loaded)
                    RewardedVideoAdDidLoad?.Invoke();
                else
                    RewardedVideoAdDidFailWithError?.Invoke("No fill");
            });
        }

        public bool IsValid()
        {
            return loaded && !disposed;
        }

        public bool Show()
        {
            if (!IsValid())
                return false;
            RewardedVideoAdWillLogImpression?.Invoke();
            Engine.Later(0f, () => RewardedVideoAdDidClose?.Invoke());
            return true;
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
