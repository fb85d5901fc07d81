// Stand-in for the GameAnalytics SDK namespace (GameAnalyticsSDK): the scripts only import it, so it holds one empty type.
namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
    }
}
