// Stand-in for the Facebook SDK (Facebook.Unity.FB): init, app activation and purchase logs are kept.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static int ActivateCount { get; private set; }
        // (amount, currency) of every logged purchase.
        public static readonly List<KeyValuePair<float, string>> Purchases = new List<KeyValuePair<float, string>>();

        static FB() { PlayerLoop.OnReset += () => { IsInitialized = false; ActivateCount = 0; Purchases.Clear(); }; }

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            ActivateCount++;
        }

        public static void LogPurchase(float logPurchase, string currency)
        {
            Purchases.Add(new KeyValuePair<float, string>(logPurchase, currency));
        }
    }
}
