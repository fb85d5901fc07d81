// Stand-in for Firebase Analytics (Firebase.Analytics.FirebaseAnalytics) and its Syrarel.Firebase.Analytics wrapper: settings and logged events are kept.
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static string ParameterValue { get { return "value"; } }
    }
}

namespace Syrarel.Firebase
{
    public static class Analytics
    {
        public static bool Initialized { get; private set; }
        public static bool CollectionEnabled { get; private set; }
        public static long MinimumSessionDuration { get; private set; }
        public static long SessionTimeoutDuration { get; private set; }
        // (event name, parameters) of every logged event.
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> Events = new List<KeyValuePair<string, Dictionary<string, object>>>();

        static Analytics()
        {
            PlayerLoop.OnReset += () =>
            {
                Initialized = CollectionEnabled = false;
                MinimumSessionDuration = SessionTimeoutDuration = 0;
                Events.Clear();
            };
        }

        public static void Init()
        {
            Initialized = true;
        }

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            CollectionEnabled = enabled;
        }

        public static void SetMinimumSessionDuration(long milliseconds)
        {
            MinimumSessionDuration = milliseconds;
        }

        public static void SetSessionTimeoutDuration(long milliseconds)
        {
            SessionTimeoutDuration = milliseconds;
        }

        public static void LogEvent(string name, Dictionary<string, object> parameters)
        {
            Events.Add(new KeyValuePair<string, Dictionary<string, object>>(name, parameters));
        }
    }
}
