// Stand-in for the Percent SDK (CrossPromotion ads and the PercentTracker component): what it is told is kept.
using System.Collections.Generic;
using UnityEngine;

namespace Percent
{
    public static class CrossPromotion
    {
        public static int ShowCount { get; private set; }

        static CrossPromotion() { PlayerLoop.OnReset += () => ShowCount = 0; }

        public static void showAds()
        {
            ShowCount++;
        }
    }
}

namespace Percent.Event
{
    public class PercentTracker : MonoBehaviour
    {
        // Every tracked event, e.g. "SeeAdsReward" or "InAppPurchase:cat_gem1".
        [System.NonSerialized] public readonly List<string> Events = new List<string>();

        public void triggerSeeAdsInterstitial()
        {
            Events.Add("SeeAdsInterstitial");
        }

        public void triggerSeeAdsReward()
        {
            Events.Add("SeeAdsReward");
        }

        public void triggerInAppPurchase(string productId)
        {
            Events.Add("InAppPurchase:" + productId);
        }
    }
}
