/*
 * Drives the game scene through a scripted player to check saved settings, ads, timed fish
 * unlocks, the rate reward, store purchases, fetched online settings, outbound links and the exit
 * gesture. Each test loads the scene and acts by pressing UI paths, flipping toggles, stepping
 * frames or calling GameSettings and OnlineSettings directly. It then asserts on prefs, active
 * objects and lines in the shared log. Restart starts the scene again with the saved prefs in
 * place, so the second half of many tests checks what a fresh launch reads back. The helpers at
 * the top wrap common menu trips and waits, so that frames run before anything is asserted.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Hosting;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ServiceTests : SceneTest
{
    /// <summary>
    /// Both rate paths open this free-version store link, so the rate-reward and rate-game tests
    /// compare against the same text.
    /// </summary>
    const string FreeStore = "market://details?id=com.SolnoRix.GalrozaFishFree";

    /// <summary>
    /// These properties are evaluated on each use, so no reference to an instance is held in a
    /// field across Restart.
    /// </summary>
    static GameSettings Settings => GameSettings.Instance;
    static OnlineSettings Online => OnlineSettings.Instance;

    /// <summary>
    /// Counts every matching log line, so assertions compare running totals, such as 1, then 1,
    /// then 2 in the cooldown test.
    /// </summary>
    int Interstitials => CountLogged("Advertisement.Show: video ->");

    /// <summary>
    /// Parses with the current culture, which is the same culture DateTime.ToString uses when the
    /// expired-unlock test writes this key.
    /// </summary>
    static DateTime UnlockTime => DateTime.Parse(PlayerPrefs.GetString("unlockTime"));

    static void AssertNear(DateTime expected, DateTime actual)
    {
        // The game stamps its own time a little after the test's DateTime.Now. For example, an
        // expected value of now+6h and an actual value 30 s later still pass.
        Assert.InRange((actual - expected).TotalSeconds, -60, 60);
    }

    static void OpenFishMenu()
    {
        // The half-second waits let menu transitions settle before and after the press.
        Player.RunSeconds(0.5f);
        Press("Canvas/Menus/Main/Fish");
        Player.RunSeconds(0.5f);
    }

    static void OpenSettingsMenu()
    {
        Player.RunSeconds(0.5f);
        Press("Canvas/Menus/Main/Settings");
        // The settings button is followed by a press on whatever RightAnswerPath returns before
        // the settings menu is used.
        Press(RightAnswerPath());
        Player.RunSeconds(0.5f);
    }

    // What a tap on a toggle does.
    static void Flip(string path)
    {
        // The toggle must be visible first, so a test can't change a toggle that no user could
        // reach. Setting isOn fires onValueChanged, and the two steps let its handlers save prefs
        // and swap scene objects.
        Assert.True(Find(path).activeInHierarchy, path + " is not shown");
        Find<Toggle>(path).isOn = !Find<Toggle>(path).isOn;
        Player.Step(2);
    }

    static void PlayAndBack()
    {
        // This is one round trip into a game and back; the ad tests count interstitials after each
        // trip.
        Press("Canvas/Menus/Main/Play");
        Player.RunSeconds(0.5f);
        Press("Canvas/Menus/Game/Back");
        Player.RunSeconds(0.5f);
    }

    // Active fish icons in the grid: locked twins (SetLockedAction) and selectable ones.
    static int ActiveIcons<T>()
    {
        // Only children that are activeSelf and carry T count. Before an unlock there are 6 locked
        // and 2 selectable icons, and after one there are 0 and 8.
        return Find("Canvas/Item Selectors/Fish/Grid").transform.Cast<Transform>()
            .Count(icon => icon.gameObject.activeSelf && icon.GetComponent<T>() != null);
    }

    [Fact]
    public void SettingsTogglesAreSavedAndClassicBackgroundSwitchesTheScene()
    {
        Load();
        OpenSettingsMenu();
        Flip("Canvas/Menus/Settings/Vibration");
        Flip("Canvas/Menus/Settings/Classic Background");
        // The default of 1 means that reading 0 proves the toggle wrote the key.
        Assert.Equal(0, PlayerPrefs.GetInt("vibration", 1));
        Assert.Equal(1, PlayerPrefs.GetInt("classicBackground"));
        Assert.True(Find("Classic Background").activeSelf);
        Assert.False(Find("Background").activeSelf);
        Assert.False(Find("Sand").activeSelf);
        Assert.True(Find("Scenes/Scene1/Classic").activeSelf);
        Assert.False(Find("Scenes/Scene1/Normal").activeSelf);

        Restart();
        Player.Step(2);
        Assert.False(Find<Toggle>("Canvas/Menus/Settings/Vibration").isOn);
        Assert.True(Find<Toggle>("Canvas/Menus/Settings/Classic Background").isOn);
        Assert.False(Find("Background").activeSelf);
        // A touch at (960, 540) with vibration off must log no vibration, which shows the saved
        // value is honoured after a restart.
        Player.Touch(new Vector2(960, 540));
        Player.Step();
        Assert.False(Logged("Vibration:"));

        OpenSettingsMenu();
        Flip("Canvas/Menus/Settings/Classic Background");
        Assert.True(Find("Background").activeSelf);
        Assert.False(Find("Classic Background").activeSelf);
        Assert.True(Find("Scenes/Scene1/Normal").activeSelf);
        Assert.False(Logged("Exception:"));
    }

    [Fact]
    public void AdsShowAnInterstitialAndAFinishedVideoUnlocksForUnlockVideoTime()
    {
        Load();
        Assert.True(Advertisement.isInitialized);
        // Waiting 2.5 s passes the 2 s ad readiness, so the trip back to the menu can show an
        // interstitial.
        Player.RunSeconds(2.5f);
        PlayAndBack();
        Assert.Equal(1, Interstitials);

        Restart();
        OpenFishMenu();
        // Ads are ready 2 s after initialising: the video button keeps trying once a second.
        Press("Canvas/Menus/Fish/Free Version/Video");
        // Right after Restart no ad is ready yet, so the button shows Loading and doesn't show the
        // video.
        Assert.True(Find("Canvas/Menus/Fish/Free Version/Loading").activeSelf);
        Assert.False(Logged("Advertisement.Show: rewardedVideo"));
        // This sets the outcome of the next rewarded video. The 2 s run lets the once-a-second
        // retry reach a ready ad.
        Advertisement.FinishNextVideoForTest();
        Player.RunSeconds(2);
        Assert.Equal(1, CountLogged("Advertisement.Show: rewardedVideo -> Finished"));
        Assert.False(Find("Canvas/Menus/Fish/Free Version/Loading").activeSelf);
        Assert.True(Settings.IsGameUnlocked());
        // The 4 hours come from the fetched UnlockVideoTime, so the unlock ends about now+4h.
        Assert.Equal(4, Online.UnlockVideoTime.Value);
        AssertNear(DateTime.Now.AddHours(4), UnlockTime);
        Assert.True(Logged("Analytics: event Watch Video Ad / Completed"));
        Assert.False(Logged("Exception:"));
    }

    [Fact]
    public void InterstitialWaitsForLaunchDelayCooldownAndNoUnlock()
    {
        // A cached interval, as a fetch on an earlier launch leaves it.
        ZPlayerPrefs.SetInt("MinSecondsBetweenAds", 5);
        // The load picks up the cached 5 s interval, as the online settings test shows for
        // MinSecondsBetweenShowingAd.
        Load();
        Player.RunSeconds(2.5f);
        // Launches up to DelayInterstitialsToMinAppLoads (0 from the server) show none.
        PlayerPrefs.SetInt("launchCount", 0);
        PlayAndBack();
        Assert.Equal(0, Interstitials);
        // With launchCount at 1 the launch rule passes. Across the next two trips the total
        // reaches exactly 1, so the cooldown stops the second of them from adding one.
        PlayerPrefs.SetInt("launchCount", 1);
        PlayAndBack();
        Player.RunSeconds(2);
        PlayAndBack();
        Assert.Equal(1, Interstitials);

        // The extra 1.5 s lets the cooldown run out, so only the unlock can stop the next
        // interstitial.
        Player.RunSeconds(1.5f);
        Settings.UnlockFish();
        PlayAndBack();
        Assert.Equal(1, Interstitials);
        // With DisableAdsOnVideoWatch off, an unlocked game shows ads again and the count reaches
        // 2.
        Online.DisableAdsOnVideoWatch.Value = false;
        PlayAndBack();
        Assert.Equal(2, Interstitials);
    }

    [Fact]
    public void UnlockExtendsARunningUnlockAndSwapsTheIcons()
    {
        Load();
        OpenFishMenu();
        Assert.False(Settings.IsGameUnlocked());
        // A locked game shows an empty Unlocked Until label.
        Assert.Equal("", TextAt("Canvas/Menus/Fish/Unlocked Until"));
        Assert.Equal(6, ActiveIcons<SetLockedAction>());
        Assert.Equal(2, ActiveIcons<SetSelectAction>());

        Settings.UnlockFish();
        DateTime first = UnlockTime;
        // The first unlock counts UnlockVideoTime hours from now.
        AssertNear(DateTime.Now.AddHours(Online.UnlockVideoTime.Value), first);
        // A rate reward during a running unlock adds 6 h to the existing end, not to now. For
        // example, now+4h becomes now+10h.
        Settings.UnlockFishRateReward();
        Assert.Equal(first.AddHours(6), UnlockTime);
        Assert.True(Settings.IsGameUnlocked());
        // The 0.1 s run lets the label pick up the new unlockTime string.
        Player.RunSeconds(0.1f);
        Assert.Equal("Unlocked until " + PlayerPrefs.GetString("unlockTime"), TextAt("Canvas/Menus/Fish/Unlocked Until"));
        // GameSettings checks the state once a second and runs LockActions when it flips.
        Player.RunSeconds(1.1f);
        Assert.Equal(0, ActiveIcons<SetLockedAction>());
        Assert.Equal(8, ActiveIcons<SetSelectAction>());
        Assert.False(Logged("Exception:"));
    }

    [Fact]
    public void AnExpiredUnlockIsLockedAndRestartsFromNow()
    {
        // An end one minute in the past makes the saved unlock expired at load.
        PlayerPrefs.SetString("unlockTime", DateTime.Now.AddMinutes(-1).ToString());
        Load();
        Assert.False(Settings.IsGameUnlocked());
        // Because the unlock has expired, the reward counts its 6 h from now.
        Settings.UnlockFishRateReward();
        AssertNear(DateTime.Now.AddHours(6), UnlockTime);

        // An end one minute ahead makes the next launch start unlocked.
        PlayerPrefs.SetString("unlockTime", DateTime.Now.AddMinutes(1).ToString());
        Restart();
        // Three steps give the start-up check time to run LockActions and swap the icons.
        Player.Step(3);
        Assert.True(Settings.IsGameUnlocked());
        Assert.Equal(0, ActiveIcons<SetLockedAction>());
        Assert.Equal(8, ActiveIcons<SetSelectAction>());
    }

    [Fact]
    public void RateRewardAfterLongEnoughInTheStoreUnlocksSixHoursOnce()
    {
        Load();
        OpenFishMenu();
        // A value of 0 makes any time spent in the store long enough, while the next test uses
        // 3600 so that an instant return is too soon.
        Settings.RewardedCollectTimeMax = 0;
        Press("Canvas/Dialogues/Locked Menu/Rate Reward");
        Assert.True(Logged("Application.OpenURL: " + FreeStore));
        // Pausing and resuming stands in for leaving for the store and coming back; the check runs
        // on the return.
        Player.Pause(true);
        Player.Pause(false);
        Assert.True(Settings.IsGameUnlocked());
        AssertNear(DateTime.Now.AddHours(6), UnlockTime);
        // EnableRateReward turns off after a success, so the reward can be collected only once.
        Assert.False(Settings.EnableRateReward.Value);
        Assert.True(Logged("Analytics: event RewardedRating / Complete Rate Reward"));
        Assert.False(Find("Canvas/Menus/Fish/Free Version/Rate Reward").activeSelf);
        Assert.False(Find("Canvas/Dialogues/Locked Menu/Rate Reward").activeSelf);

        // After the restart the reward is still off and its buttons stay hidden, so the state was
        // saved.
        Restart();
        Assert.False(Settings.EnableRateReward.Value);
        Assert.False(Find("Canvas/Menus/Fish/Free Version/Rate Reward").activeSelf);
        Assert.False(Find("Canvas/Dialogues/Locked Menu/Rate Reward").activeSelf);
    }

    [Fact]
    public void RateRewardReturningTooSoonGivesNothingAndEndsTheAttempt()
    {
        Load();
        Settings.RewardedCollectTimeMax = 3600;
        // OpenRateReward starts an attempt directly, without opening the store through the UI.
        Settings.OpenRateReward();
        Player.Pause(true);
        Player.Pause(false);
        // Returning too soon grants nothing but leaves the reward enabled for another attempt.
        Assert.False(Settings.IsGameUnlocked());
        Assert.True(Settings.EnableRateReward.Value);

        // A later trip to the background counts only after OpenRateReward again.
        Settings.RewardedCollectTimeMax = 0;
        Player.Pause(true);
        Player.Pause(false);
        Assert.False(Settings.IsGameUnlocked());
        // No rateReward key is written by a return that no OpenRateReward started.
        Assert.False(PlayerPrefs.HasKey("rateReward"));
    }

    [Fact]
    public void PurchasesAreDeclinedUntilApprovedThenPaidAndRestoredAtTheNextStart()
    {
        Load();
        OpenFishMenu();
        Assert.Equal("Unlock all fish and remove ads - $1.99", TextAt("Canvas/Menus/Fish/Free Version/Upgrade"));
        Assert.Equal("Remove ads - $1.99", TextAt("Canvas/Menus/Fish/Free Version/Remove Ads"));
        // The test store declines unapproved products, so ads stay on and a failure event is
        // logged.
        Press("Canvas/Menus/Fish/Free Version/Remove Ads");
        Assert.True(Logged("Store: removeads not paid"));
        Assert.True(Logged("Analytics: event Game Purchase Failed / Failed Purchase: PaymentDeclined"));
        Assert.True(Settings.EnableAds.Value);

        // Once the product is approved, one step lets the purchase be delivered.
        UnityPurchasing.ApprovePurchaseForTest(Purchaser.kProductFullUpgradeNew);
        Player.Step();
        Assert.True(Settings.HasPaidUpgrade());
        Assert.False(Settings.EnableAds.Value);
        Assert.False(Find("Canvas/Menus/Fish/Free Version").activeSelf);
        Assert.False(Find("Canvas/Menus/Main/Upgrade").activeSelf);
        Assert.False(Find("Canvas/Dialogues/Locked Menu").activeSelf);

        // After a restart the paid state is still there without a new purchase.
        Restart();
        Assert.True(Settings.HasPaidUpgrade());
        Assert.False(Settings.EnableAds.Value);
        Assert.False(Find("Canvas/Menus/Main/Upgrade").activeSelf);

        // The default platform logs that restore isn't supported, and an iPhone player asks the
        // store to restore transactions.
        Find<Purchaser>("Game").RestorePurchases();
        Assert.True(Logged("RestorePurchases FAIL. Not supported on this platform"));
        Player.Platform = RuntimePlatform.IPhonePlayer;
        Find<Purchaser>("Game").RestorePurchases();
        Assert.True(Logged("Store: RestoreTransactions"));
        Assert.False(Logged("Exception:"));
    }

    [Fact]
    public void CachedPurchasesRestoreOnlyWhatWasBought()
    {
        Load();
        // The approved remove-ads purchase reaches the game at the next start. It removes ads but
        // not the upgrade, so the Upgrade button stays.
        UnityPurchasing.ApprovePurchaseForTest(Purchaser.kProductRemoveAds);
        Restart();
        Assert.False(Settings.EnableAds.Value);
        Assert.False(Settings.HasPaidUpgrade());
        Assert.True(Find("Canvas/Menus/Main/Upgrade").activeSelf);

        // The old full unlock also removes ads.
        UnityPurchasing.ApprovePurchaseForTest(Purchaser.kProductFullUpgrade);
        Restart();
        Assert.True(Settings.HasPaidUpgrade());
    }

    [Fact]
    public void OnlineSettingsAreFetchedCachedAndReadAtTheNextStart()
    {
        Load();
        // Before the fetch ends, the built-in values apply: 3 hours in the label and 180 s between
        // ads.
        Assert.Equal("Watch a video to unlock all fish for 3 hours", Settings.WatchVideoString.Value);
        Assert.Equal(180, Ads.Instance.MinSecondsBetweenShowingAd);
        // Half a second is enough for the settings fetch to finish.
        Player.RunSeconds(0.5f);
        Assert.Equal(4, Online.UnlockVideoTime.Value);
        Assert.Equal(120, Online.MinSecondsBetweenAds.Value);
        Assert.Equal(120, ZPlayerPrefs.GetInt("MinSecondsBetweenAds"));
        Assert.True(Online.InternetConnection.Value);

        Restart();
        // The next start reads the cached 120 instead of the built-in 180, and the label uses the
        // fetched 4 hours.
        Assert.Equal(120, Ads.Instance.MinSecondsBetweenShowingAd);
        OpenFishMenu();
        Assert.Equal("Watch a video to unlock all fish for 4 hours", TextAt("Canvas/Menus/Fish/Free Version/Video"));
    }

    [Fact]
    public void FailedFetchKeepsTheValuesAndFailedCheckGoesOffline()
    {
        Load();
        Player.RunSeconds(0.5f);
        // A missing file fails the fetch, and port 1 on the loopback address makes the connection
        // check fail.
        Online.SettingsUrl = SettingsServer.Url + "fish/missing.json";
        Online.ConnectionCheckUrl = "http://127.0.0.1:1/";
        Online.RetryCheckStatus();
        Player.RunSeconds(0.5f);
        Assert.Equal(4, Online.UnlockVideoTime.Value);
        Assert.Equal(120, ZPlayerPrefs.GetInt("MinSecondsBetweenAds"));
        Assert.False(Online.InternetConnection.Value);

        Online.ConnectionCheckUrl = SettingsServer.Url;
        Online.RetryCheckStatus();
        Player.RunSeconds(0.5f);
        Assert.True(Online.InternetConnection.Value);

        // A body that isn't JSON fails the fetch alone; the check and the polling go on.
        Online.SettingsUrl = SettingsServer.Url;
        Online.ConnectionCheckUrl = "http://127.0.0.1:1/";
        // RetryCheckStatus isn't called here, so the 11 s give the periodic check time to rerun
        // with the new URLs on its own.
        Player.RunSeconds(11);
        Assert.Equal(4, Online.UnlockVideoTime.Value);
        Assert.False(Online.InternetConnection.Value);
        Assert.False(Logged("Exception:"));
    }

    [Fact]
    public void LinksAreLoggedAndOpenTheRightPage()
    {
        Load();
        OpenSettingsMenu();
        // Each link logs an analytics event and then opens its store page.
        Press("Canvas/Menus/Settings/Galroza Wings");
        Press("Canvas/Menus/Settings/Animal Guardians");
        Press("Canvas/Menus/Settings/Neo Duo");
        Assert.True(Logged("Analytics: event Open Game Link / Galroza Wings Link"));
        Assert.True(Logged("Application.OpenURL: http://play.google.com/store/apps/details?id=com.solnorix.galrozawingsfree"));
        Assert.True(Logged("Analytics: event Open Game Link / Animal Guardians Link"));
        Assert.True(Logged("Application.OpenURL: http://play.google.com/store/apps/details?id=com.solnorix.animalplay"));
        Assert.True(Logged("Analytics: event Open Game Link / Neo Duo Link"));
        Assert.True(Logged("Application.OpenURL: http://play.google.com/store/apps/details?id=com.exampledev.neoduo"));

        Settings.OpenFB();
        // The app link first; the web page because no app took over.
        int app = Log.IndexOf("Application.OpenURL: " + GameSettings.AppFB);
        Assert.True(app >= 0 && Log.IndexOf("Application.OpenURL: " + GameSettings.WebFB) > app);
        Assert.True(Logged("Analytics: event Open Facebook / Facebook"));

        // Both buy calls start purchases that the test store declines.
        Settings.OpenBuyGame();
        Settings.OpenBuyRemoveAds();
        Assert.True(Logged("Analytics: event Open Buy Game / Buy Game"));
        Assert.True(Logged("Store: fullunlock2 not paid"));
        Assert.True(Logged("Analytics: event Open Buy Remove Ads / Remove Ads"));
        Assert.True(Logged("Store: removeads not paid"));

        // The rate URL depends on Platform and FreeVersion: Android free opens FreeStore, Amazon
        // uses its own scheme, and paid iOS opens the App Store page.
        Settings.RateGame();
        Assert.True(Logged("Analytics: event Open Rate Game / Rate Game"));
        Assert.True(Logged("Application.OpenURL: " + FreeStore));
        Settings.Platform = GameSettings.PlatformType.Amazon;
        Settings.RateGame();
        Assert.True(Logged("Application.OpenURL: amzn://apps/android?p=com.SolnoRix.GalrozaFishFree"));
        Settings.Platform = GameSettings.PlatformType.iOS;
        Settings.FreeVersion = false;
        Settings.RateGame();
        Assert.True(Logged("Application.OpenURL: itms-apps://itunes.apple.com/app/galroza-learning-extra/id1113094242"));
    }

    [Fact]
    public void ExitHintFirstThenASecondTapInTimeExits()
    {
        Load();
        int exits = 0;
        Button.ButtonClickedEvent onExit = new Button.ButtonClickedEvent();
        onExit.AddListener(() => exits++);
        // Replacing ExitGame's click event counts exits instead of quitting.
        Player.SetField(Find<ExitGame>("Exit Game"), "m_OnClick", onExit);
        // The hint shows at launch; wait until it has faded out.
        CanvasRenderer hint = Find<CanvasRenderer>("Canvas/Exit Hint");
        // Asserting the result of StepUntil makes the test fail if the hint never fades.
        Assert.True(Player.StepUntil(() => Time.time > 1 && hint.GetAlpha() < 0.1f));
        // Releasing Escape acts as a back tap and brings the hint up again within a second.
        Player.ReleaseKey(KeyCode.Escape);
        Player.RunSeconds(1);
        Assert.True(hint.GetAlpha() > 0.9f);
        // The first Exit press only shows the hint, and a second press 0.2 s later exits.
        Press("Canvas/Menus/Main/Exit");
        Assert.Equal(0, exits);
        Player.RunSeconds(0.2f);
        Press("Canvas/Menus/Main/Exit");
        Assert.Equal(1, exits);

        // Just after an exit, taps are ignored for dashWaitTime.
        Player.ReleaseKey(KeyCode.Escape);
        Player.Step();
        Assert.Equal(1, exits);
        // After 2.1 s the wait is over, so one Escape shows the hint and the next one exits,
        // bringing the count to 2.
        Player.RunSeconds(2.1f);
        Player.ReleaseKey(KeyCode.Escape);
        Player.Step();
        Player.ReleaseKey(KeyCode.Escape);
        Player.Step();
        Assert.Equal(2, exits);
    }
}
