// Stand-in for CodeStage Anti-Cheat Toolkit's SpeedHackDetector and the Common namespace: keeps the callback; only ReportCheat (a test's call) fires it.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
    public static class SpeedHackDetector
    {
        private static Action callback;

        static SpeedHackDetector()
        {
            PlayerLoop.OnReset += () => callback = null;
        }

        public static void StartDetection(Action detectionCallback)
        {
            callback = detectionCallback;
        }

        // Test switch: reports a speed hack to the kept callback.
        public static void ReportCheat()
        {
            callback?.Invoke();
        }
    }
}

namespace CodeStage.AntiCheat.Common
{
    // Only here so `using CodeStage.AntiCheat.Common;` compiles.
    public static class ACTkCommon
    {
    }
}
