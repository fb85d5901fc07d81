// Stand-in for the IronSource ads SDK (IronSource.Agent, IronSourceEvents): a rewarded video opens then closes; interstitials are counted.
using System;
using UnityEngine;

public class IronSourceError
{
}

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;

    static IronSourceEvents()
    {
        PlayerLoop.OnReset += () =>
        {
            onRewardedVideoAdOpenedEvent = onRewardedVideoAdClosedEvent = null;
            onInterstitialAdReadyEvent = onInterstitialAdShowSucceededEvent = onInterstitialAdClickedEvent = null;
            onInterstitialAdOpenedEvent = onInterstitialAdClosedEvent = null;
            onInterstitialAdLoadFailedEvent = onInterstitialAdShowFailedEvent = null;
        };
    }

    internal static void RewardedVideoShown()
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdClosedEvent?.Invoke();
    }

    internal static void InterstitialReady() { onInterstitialAdReadyEvent?.Invoke(); }

    internal static void InterstitialShown()
    {
        onInterstitialAdOpenedEvent?.Invoke();
        onInterstitialAdShowSucceededEvent?.Invoke();
        onInterstitialAdClosedEvent?.Invoke();
    }

    internal static void InterstitialShowFailed(IronSourceError error) { onInterstitialAdShowFailedEvent?.Invoke(error); }
}

public class IronSource
{
    private static IronSource agent;

    static IronSource() { PlayerLoop.OnReset += () => agent = null; }

    public static IronSource Agent { get { return agent ?? (agent = new IronSource()); } }

    public bool InterstitialReady { get; private set; }
    public int InterstitialsShown { get; private set; }
    public int RewardedVideosShown { get; private set; }

    public void setUserId(string id)
    {
    }

    public void init(string appKey)
    {
    }

    public void loadInterstitial()
    {
        // The interstitial is ready at once and the ready event fires inside this call, whereas
        // the SDK loads over the network and raises it later.
        InterstitialReady = true;
        IronSourceEvents.InterstitialReady();
    }

    public void showInterstitial()
    {
        if (!InterstitialReady)
        {
            IronSourceEvents.InterstitialShowFailed(new IronSourceError());
            return;
        }
        InterstitialReady = false;
        InterstitialsShown++;
        IronSourceEvents.InterstitialShown();
    }

    public void showRewardedVideo()
    {
        // Plays without checking availability and never fails, unlike the SDK, which needs a
        // loaded video.
        RewardedVideosShown++;
        IronSourceEvents.RewardedVideoShown();
    }
}
