// Stand-in for Stan's Assets' Google Analytics client (SA.Analytics.Google): keeps the settings; event hits go nowhere.
using UnityEngine;

namespace SA.Analytics.Google
{
    public class GA_Settings
    {
        private static GA_Settings instance;

        static GA_Settings() { PlayerLoop.OnReset += () => instance = null; }

        public static GA_Settings Instance { get { return instance ?? (instance = new GA_Settings()); } }

        public string AppVersion;
    }

    public class GA_Client
    {
        /// <summary>
        /// The hit is dropped in this stub, while the real client sends it to Google Analytics.
        /// </summary>
        public void SendEventHit(string category, string action, string label = null, int value = -1, bool interactionHit = true)
        {
        }
    }

    public class Manager
    {
        private static GA_Client client;

        static Manager() { PlayerLoop.OnReset += () => { client = null; }; }

        public static GA_Client Client { get { return client ?? (client = new GA_Client()); } }

        public static void StartTracking()
        {
        }
    }
}
