// Stand-in for the Facebook SDK (Facebook.Unity.FB): init is kept; app activation and purchase logs do nothing.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        static FB() { PlayerLoop.OnReset += () => { IsInitialized = false; }; }

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
        }

        public static void LogPurchase(float logPurchase, string currency)
        {
        }
    }
}
