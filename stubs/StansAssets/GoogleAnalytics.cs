// Stand-in for Stan's Assets' Google Analytics client (SA.Analytics.Google): keeps the settings and every event hit sent.
using System.Collections.Generic;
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

    public class GA_EventHit
    {
        public string Category, Action, Label;
        public int Value;
        public bool InteractionHit;
    }

    public class GA_Client
    {
        public readonly List<GA_EventHit> Hits = new List<GA_EventHit>();

        public void SendEventHit(string category, string action, string label = null, int value = -1, bool interactionHit = true)
        {
            Hits.Add(new GA_EventHit { Category = category, Action = action, Label = label, Value = value, InteractionHit = interactionHit });
        }
    }

    public class Manager
    {
        private static GA_Client client;

        static Manager() { PlayerLoop.OnReset += () => { client = null; IsTracking = false; }; }

        public static bool IsTracking { get; private set; }

        public static GA_Client Client { get { return client ?? (client = new GA_Client()); } }

        public static void StartTracking()
        {
            IsTracking = true;
        }
    }
}
