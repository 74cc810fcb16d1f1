/*
 * Shows Unity Ads interstitial and rewarded videos and logs each step to Google Analytics through
 * GameSettings. ShowAd shows interstitials, gated by a cooldown. Showing one, or finishing a
 * rewarded video, zeroes secondsSinceLastAd and clears canShowAd. Update sets canShowAd again once
 * the counter reaches MinSecondsBetweenShowingAd. When the rewarded placement is not ready and the
 * device is online, ShowRewardedAd sets LoadingRewarded and starts a coroutine that retries once a
 * second. Whenever no interstitial is shown, and after one ends, ChildLock's immersive mode is
 * turned back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using Galroza.UI.Binding;

public class Ads : MonoSingleton<Ads>
{
    /// <summary>
    /// NonSerialized keeps the inspector from storing its own value, so the 180 seconds set here is
    /// the gap used at run time.
    /// </summary>
    [System.NonSerialized]
    public float MinSecondsBetweenShowingAd = 180;
    private float secondsSinceLastAd;
    private bool canShowAd = true;
    public Bindable<bool> LoadingRewarded = new Bindable<bool>();

    void Start()
    {
        // Starting the counter at the limit lets the first interstitial show at once instead of
        // after a full cooldown.
        secondsSinceLastAd = MinSecondsBetweenShowingAd;
        LoadingRewarded.Value = false;
        
    }

    void Update()
    {
        // Example: with the 180-second limit, after an ad the counter passes 180 about three
        // minutes later and the else branch allows ads again.
        if (secondsSinceLastAd < MinSecondsBetweenShowingAd)
        {
            secondsSinceLastAd += Time.deltaTime;
        }
        else
        {
            if (!canShowAd)
                canShowAd = true;
        }
    }

    /// <summary>
    /// While the video is still loading, the nested ShowRewardedAd call starts no second coroutine
    /// because LoadingRewarded is already set. Once the video shows, the flag is cleared and the
    /// loop ends on its next check.
    /// </summary>
    IEnumerator ShowRewarded()
    {
        while (true)
        {
            ShowRewardedAd();

            if (LoadingRewarded.Value)
            {
                yield return new WaitForSeconds(1f);
            }
            else
            {
                yield break;
            }
        }
    }

    public void ShowAd()
    {
        bool isAdReady = Advertisement.IsReady("video");
        bool isUnlocked = MonoSingleton<GameSettings>.Instance.IsGameUnlocked(true);
        bool disableAdsOnVideoWatch = MonoSingleton<OnlineSettings>.Instance.DisableAdsOnVideoWatch.Value;
        // Example: with DelayInterstitialsToMinAppLoads at 3, launch counts up to 3 are blocked
        // and a count of 4 is the first allowed.
        bool shouldBlockAd = isUnlocked && disableAdsOnVideoWatch;

        shouldBlockAd |= MonoSingleton<GameSettings>.Instance.GetLaunchCount() <= MonoSingleton<OnlineSettings>.Instance.DelayInterstitialsToMinAppLoads;


        if (!shouldBlockAd && canShowAd && MonoSingleton<GameSettings>.Instance.EnableAds && isAdReady)
        {
            // The cooldown starts when the ad is requested, not when it ends.
            canShowAd = false;
            secondsSinceLastAd = 0;

            ShowOptions options = new ShowOptions { resultCallback = HandleShowInterstitialResult };
            Advertisement.Show("video", options);
			MonoSingleton<GameSettings>.Instance.GetGoogleAnalytics().LogEvent (new EventHitBuilder().SetEventCategory("Watch Interstitial").SetEventAction ("Start Interstitial"));
        }
        else if (!shouldBlockAd && canShowAd && MonoSingleton<GameSettings>.Instance.EnableAds && !isAdReady)
        {
            if (canShowAd && MonoSingleton<GameSettings>.Instance.EnableAds && !Advertisement.IsReady("video"))
            {
                MonoSingleton<GameSettings>.Instance.GetGoogleAnalytics().LogEvent(new EventHitBuilder().SetEventCategory("Watch Interstitial").SetEventAction("Interstitial Not Ready"));
            }
            MonoSingleton<ChildLock>.Instance.TurnImmersiveModeOn();
        }
        else
        {
            MonoSingleton<ChildLock>.Instance.TurnImmersiveModeOn();
        }
    }

    public void ShowRewardedAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
            MonoSingleton<GameSettings>.Instance.GetGoogleAnalytics().LogEvent(new EventHitBuilder().SetEventCategory("Watch Video Ad").SetEventAction("Start"));
            LoadingRewarded.Value = false;
        }
        else
        {
            // Offline, nothing is retried and the flag stays false.
            if (!LoadingRewarded.Value && MonoSingleton<OnlineSettings>.Instance.InternetConnection.Value)
            {
                LoadingRewarded.Value = true;
                StartCoroutine(ShowRewarded());
                //Keep trying for a while until it has finished loading.
            }
        }
    }


    /// <summary>
    /// Every result, whether finished, skipped or failed, restores immersive mode.
    /// </summary>
    void HandleShowInterstitialResult(ShowResult result)
        {
        MonoSingleton<ChildLock>.Instance.TurnImmersiveModeOn();
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                // A completed rewarded video also restarts the interstitial cooldown, so no
                // interstitial can follow it for MinSecondsBetweenShowingAd seconds.
                canShowAd = false;
                secondsSinceLastAd = 0;
                MonoSingleton<GameSettings>.Instance.UnlockFish();
                MonoSingleton<GameSettings>.Instance.GetGoogleAnalytics().LogEvent(new EventHitBuilder().SetEventCategory("Watch Video Ad").SetEventAction("Completed"));
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                MonoSingleton<GameSettings>.Instance.GetGoogleAnalytics().LogEvent(new EventHitBuilder().SetEventCategory("Watch Video Ad").SetEventAction("Skipped"));
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                MonoSingleton<GameSettings>.Instance.GetGoogleAnalytics().LogEvent(new EventHitBuilder().SetEventCategory("Watch Video Ad").SetEventAction("Failed"));
                break;
        }
    }
}
