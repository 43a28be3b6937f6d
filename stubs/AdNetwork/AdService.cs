// Stand-in for the ad network's SDK, which ClickObject calls: no ad is fetched or shown. A rewarded
// video counts as ready and as watched to its end at once; interstitials are only counted.
using System;
using UnityEngine;

namespace Ads
{
    public static class AdService
    {
        public static bool rewardedVideoReady = true;
        public static int interstitialsShown;

        public static bool IsRewardedVideoReady() => rewardedVideoReady;

        public static void ShowInterstitial(string placement)
        {
            interstitialsShown++;
            Debug.Log("Interstitial ad: " + placement);
        }

        public static void ShowRewardedVideo(Action onCompleted)
        {
            if (rewardedVideoReady)
            {
                onCompleted();
            }
        }
    }
}
