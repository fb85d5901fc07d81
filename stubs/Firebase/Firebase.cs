// Stand-in for Firebase Analytics (Firebase.Analytics.FirebaseAnalytics) and its Syrarel.Firebase.Analytics wrapper: settings and events go nowhere.
using System.Collections.Generic;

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
        public static void Init()
        {
        }

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
        }

        public static void SetMinimumSessionDuration(long milliseconds)
        {
        }

        public static void SetSessionTimeoutDuration(long milliseconds)
        {
        }

        public static void LogEvent(string name, Dictionary<string, object> parameters)
        {
        }
    }
}
