// Stand-in for the ironSource mediation SDK (IronSource, IronSourceEvents, IronSourceConfig, IronSourceAdUnits,
// IronSourcePlacement); a plain replacement whose ads are available once their unit is initialised and which shows
// an ad by printing it and raising its events on the next frame.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The SDK instance the game talks to through IronSource.Agent. ShownCount counts the ads shown (stand-in only).
/// </summary>
public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    private readonly HashSet<string> adUnits = new HashSet<string>();
    private bool interstitialLoaded;

    public int ShownCount { get; private set; }

    public void init(string appKey, params string[] adUnits)
    {
        Debug.Log("IronSource init: " + appKey + " [" + string.Join(", ", adUnits) + "]");
        this.adUnits.UnionWith(adUnits);
    }

    public void setAdaptersDebug(bool enabled)
    {
        Debug.Log("IronSource adapters debug: " + enabled);
    }

    public void validateIntegration()
    {
        Debug.Log("IronSource integration validated");
    }

    public void onApplicationPause(bool isPaused)
    {
        Debug.Log("IronSource application paused: " + isPaused);
    }

    public bool isRewardedVideoAvailable()
    {
        return adUnits.Contains(IronSourceAdUnits.REWARDED_VIDEO);
    }

    public void showRewardedVideo()
    {
        if (!isRewardedVideoAvailable())
        {
            Debug.Log("IronSource: no rewarded video available");
            return;
        }
        show("rewarded video", () =>
        {
            IronSourceEvents.RaiseRewardedVideoAdRewarded(new IronSourcePlacement("DefaultRewardedVideo"));
            IronSourceEvents.RaiseRewardedVideoAdClosed();
        });
    }

    public void loadInterstitial()
    {
        interstitialLoaded = adUnits.Contains(IronSourceAdUnits.INTERSTITIAL);
    }

    public bool isInterstitialReady()
    {
        return interstitialLoaded;
    }

    public void showInterstitial()
    {
        if (!interstitialLoaded)
        {
            Debug.Log("IronSource: no interstitial loaded");
            return;
        }
        interstitialLoaded = false;
        show("interstitial", IronSourceEvents.RaiseInterstitialAdClosed);
    }

    /// <summary>
    /// The ad is watched to the end off screen; its events come on the next frame, as the SDK calls back later.
    /// </summary>
    private void show(string kind, Action watched)
    {
        ShownCount++;
        Debug.Log("Ad shown: " + kind + " (" + ShownCount + " so far)");
        Engine.Await(Task.CompletedTask, watched);
    }
}

/// <summary>
/// The SDK's static ad events.
/// </summary>
public static class IronSourceEvents
{
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action onInterstitialAdClosedEvent;

    internal static void RaiseRewardedVideoAdRewarded(IronSourcePlacement placement)
    {
        Debug.Log("IronSource rewarded: " + placement);
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
    }

    internal static void RaiseRewardedVideoAdClosed()
    {
        Debug.Log("IronSource rewarded video closed");
        onRewardedVideoAdClosedEvent?.Invoke();
    }

    internal static void RaiseInterstitialAdClosed()
    {
        Debug.Log("IronSource interstitial closed");
        onInterstitialAdClosedEvent?.Invoke();
    }
}

public class IronSourceConfig
{
    public static IronSourceConfig Instance { get; } = new IronSourceConfig();

    public void setClientSideCallbacks(bool enabled)
    {
        Debug.Log("IronSource client-side callbacks: " + enabled);
    }
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
}

/// <summary>
/// The placement a reward was earned in.
/// </summary>
public class IronSourcePlacement
{
    private readonly string placementName;

    public IronSourcePlacement(string placementName)
    {
        this.placementName = placementName;
    }

    public override string ToString()
    {
        return placementName;
    }
}
