// Stand-in for the Percent SDK (CrossPromotion ads and the PercentTracker component): ads shown are counted; tracked events go nowhere.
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
        public void triggerSeeAdsInterstitial()
        {
        }

        public void triggerSeeAdsReward()
        {
        }

        public void triggerInAppPurchase(string productId)
        {
        }
    }
}
