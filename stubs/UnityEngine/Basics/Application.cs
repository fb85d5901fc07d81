// Stand-in for UnityEngine.Application: version, frame rate, language, reachability and save folder
// are plain settable values; OpenURL and Quit are only recorded.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        English = 10,
        Korean = 23
    }

    public static class Application
    {
        public static string version = "1.0";
        public static int targetFrameRate = -1;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        /// <summary>
        /// Lies under the working directory here, while in Unity it is a per-application folder
        /// chosen by the platform.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "SaveData");

        // Records for tests.
        public static readonly List<string> OpenedUrls = new List<string>();
        public static int QuitCount;

        static Application()
        {
            PlayerLoop.OnReset += () =>
            {
                OpenedUrls.Clear();
                QuitCount = 0;
                targetFrameRate = -1;
                internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            };
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            QuitCount++;
        }
    }
}
