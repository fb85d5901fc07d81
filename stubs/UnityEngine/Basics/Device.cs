// Stand-in for UnityEngine's device info (Screen, SleepTimeout, SystemInfo): plain values a test can set.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static int sleepTimeout = SleepTimeout.SystemSetting;

        static Screen()
        {
            PlayerLoop.OnReset += () =>
            {
                width = 1080;
                height = 1920;
                sleepTimeout = SleepTimeout.SystemSetting;
            };
        }

        /// <summary>
        /// Width and height change at once and fullscreen is ignored, while Unity applies the
        /// switch only when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        public static float batteryLevel = 1f;

        // Stable per machine and user, like a device id.
        public static string deviceUniqueIdentifier = Convert.ToHexString(
            MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
    }
}
