/*
 * Holds app-wide settings and store state as a singleton. Start restores vibration, background and
 * unlock state from PlayerPrefs, and from then on the UI toggles are the live values that the
 * setters write back. A timed unlock is kept as a date string in cachedUnlockTime and in
 * PlayerPrefs. UnlockFish extends it, and so does the rate-reward flow through OpenRateReward and
 * OnApplicationPause. Update polls it about once a second and runs LockActions when the unlocked
 * state flips. Purchase callbacks set flags, close locked dialogues, log analytics and refresh
 * registered FreeVersionUI observers, while item selections are stored as comma-separated integer
 * lists keyed by ItemSelectHelper.ItemType.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using Galroza.UI.Binding;

/// <summary>
/// PrefKeys is looked up by position as PrefKeys[(int)itemType], so its order must match the enum
/// values 0 to 4, and a new enum member needs a key at the same index.
/// </summary>
public class ItemSelectHelper
{
    public enum ItemType
    {
        Fish = 0,
        Particles,
        Background,
        NumberFish,
        Scene
    }

    public static string[] PrefKeys = new string[]
        {
        "selectedFishies",
        "selectedParticles",
        "selectedBG",
        "selectedNoOfFish",
        "scene"
        };
}

public class GameSettings : MonoSingleton<GameSettings>
{
    public const string WebFB = "http://www.facebook.com/ExampleFishPage/";
    public const string AppFB = "fb://facewebmodal/f?href=http://www.facebook.com/ExampleFishPage/";

    /// <summary>
    /// EnableRateReward stays true until the "rateReward" key is written by a completed rate
    /// reward.
    /// </summary>
    public Bindable<bool> EnableRateReward = new Bindable<bool>();
    public Bindable<bool> EnableAds = new Bindable<bool>();
    public Bindable<string> WatchVideoString = new Bindable<string>();
    /// <summary>
    /// Text shown for the timed unlock, empty while locked; only UpdateLockTimeText writes it.
    /// </summary>
    public Bindable<string> UnlockUntilTime = new Bindable<string>();

    public Toggle vibrationToggle;
    public Toggle classicBackgroundToggle;
    public AudioClip audioClick;
    public AudioClip audioSelect;

    public bool FreeVersion;
    public enum PlatformType
    {
        Android,
        Amazon,
        iOS
    }
    /// <summary>
    /// Used as an index into FreeLink and Link, so both arrays must list their entries in
    /// PlatformType order.
    /// </summary>
    public PlatformType Platform;

    public GoogleAnalyticsV4 googleAnalytics;
    public int launchCountWelcome = 5;
    public bool enableTestLanguage;
    public LanguageCode testLanguage = LanguageCode.EN;

    public GameObject[] enableOnClassicBackground;
    public GameObject[] disableOnClassicBackground;

    private AudioSource audioSource;

    /// <summary>
    /// Store links indexed by (int)Platform; FreeLink is used when FreeVersion is set, Link
    /// otherwise.
    /// </summary>
    public string[] FreeLink = new string[]
    {
        "market://details?id=com.SolnoRix.GalrozaFishFree",
        "amzn://apps/android?p=com.SolnoRix.GalrozaFishFree",
        "itms-apps://itunes.apple.com/app/galroza-learning/id1113097603"
    };

    public string[] Link = new string[]
    {
        "market://details?id=com.SolnoRix.GalrozaFish",
        "amzn://apps/android?p=com.SolnoRix.GalrozaFish",
        "itms-apps://itunes.apple.com/app/galroza-learning-extra/id1113094242"
    };

    /// <summary>
    /// Run by Update each time the unlocked state changes, in either direction.
    /// </summary>
    public List<Action> LockActions = new List<Action>();

    /// <summary>
    /// Date string for when the timed unlock ends, read back with DateTime.Parse; empty means no
    /// timed unlock has been granted.
    /// </summary>
    private string cachedUnlockTime = string.Empty;
    public Bindable<bool> hasPaidUpgrade = new Bindable<bool>();

    private string rewardCompleteTime = string.Empty;
    /// <summary>
    /// Seconds the app must stay in the background after OpenRateReward for the rate reward to
    /// count.
    /// </summary>
    public double RewardedCollectTimeMax = 5;
    /// <summary>
    /// Unlocked state seen at the last check, so Update reacts only to changes.
    /// </summary>
    bool prevFishUnlocked;

    List<FreeVersionUI> freeVersionUI;
    bool startReward;

    /// <summary>
    /// Accumulates frame time so the unlock check runs about once every timeLockCheckMax seconds
    /// instead of every frame.
    /// </summary>
    float timeLockCheck = 0;
    float timeLockCheckMax = 1;
    
    /// <summary>
    /// With no stored key, vibration defaults to whether the device has a vibrator, and the classic
    /// background defaults to off.
    /// </summary>
    void Start()
    {
        // Vibration
        bool vibrationEnable = PlayerPrefs.HasKey("vibration") ? Convert.ToBoolean(PlayerPrefs.GetInt("vibration")) : Vibration.HasVibrator();
        
        // Background
        bool classicBackground = PlayerPrefs.HasKey("classicBackground") ? Convert.ToBoolean(PlayerPrefs.GetInt("classicBackground")) : false;
        
        cachedUnlockTime = PlayerPrefs.HasKey("unlockTime") ? PlayerPrefs.GetString("unlockTime") : string.Empty;
        // The rate reward is offered until its key exists; the stored value itself is never read.
        EnableRateReward.Value = PlayerPrefs.HasKey("rateReward") ? false : true;
        // Ads follow FreeVersion and the paid flag starts false on each launch; only the purchase
        // callbacks below change them.
        EnableAds.Value = FreeVersion;
        hasPaidUpgrade.Value = false;

        // From here the toggles hold the live settings: IsVibrationEnabled, SetVibration and
        // UpdateBackground read isOn rather than PlayerPrefs.
        vibrationToggle.isOn = vibrationEnable;
        // Greys out the vibration toggle on devices without a vibrator, whatever value was saved.
        vibrationToggle.interactable = Vibration.HasVibrator();
        classicBackgroundToggle.isOn = classicBackground;

        audioSource = GetComponent<AudioSource>();
        GetGoogleAnalytics().StartSession();

        //Set background type
        StartCoroutine(UpdateBackground());

        // Seeds prevFishUnlocked so the first Update check does not run LockActions for a state
        // that has not changed.
        prevFishUnlocked = IsGameUnlocked();
        UpdateLockTimeText(prevFishUnlocked);

        if(enableTestLanguage)
            Language.SwitchLanguage(testLanguage);

        // IOS Bug: 30 fps slowdown
        Application.targetFrameRate = 60;
        // ObserveFreeVersionUI adds to this list, so registrations only work after Start has run.
        freeVersionUI = new List<FreeVersionUI>();
    }

    /// <summary>
    /// Completes the rate reward begun by OpenRateReward. Leaving the app stamps a completion time
    /// RewardedCollectTimeMax seconds ahead, and returning at or after that time grants the
    /// six-hour unlock. With the default of 5, pausing at 12:00:00 and resuming at 12:00:07 grants
    /// it. Resuming at 12:00:03 only clears startReward, so the player has to start again.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (startReward && pause)
        {
            // Each pause while the reward is pending moves the completion time forward again.
            rewardCompleteTime = DateTime.Now.AddSeconds(RewardedCollectTimeMax).ToString();
        }
        // App Unpaused
        if (startReward && !pause && !string.IsNullOrEmpty(rewardCompleteTime))
        {
            DateTime completeTime = DateTime.Parse(rewardCompleteTime);

            if (DateTime.Now >= completeTime)
            {
                UnlockFishRateReward();
                startReward = false;

                GetGoogleAnalytics().LogEvent(new EventHitBuilder()
                   .SetEventCategory("RewardedRating")
                   .SetEventAction("Complete Rate Reward"));

                // Persisting the key keeps EnableRateReward false on later launches too, since
                // Start checks only whether the key exists.
                PlayerPrefs.SetInt("rateReward", 1);
                EnableRateReward.Value = false;
            }
            else
            {
                startReward = false;
            }
        }
    }

    /// <summary>
    /// Marks the reward as pending before leaving for the store page, so OnApplicationPause times
    /// the pause that follows.
    /// </summary>
    public void OpenRateReward()
    {
        startReward = true;
        GetGoogleAnalytics().LogEvent(new EventHitBuilder()
           .SetEventCategory("RewardedRating")
           .SetEventAction("Start Rate Reward"));

        string url = FreeVersion ? FreeLink[(int)Platform] : Link[(int)Platform];
        Application.OpenURL(url);
    }

    //OTHER
    public bool HasPaidUpgrade()
    {
        return hasPaidUpgrade.Value;
    }
    public GoogleAnalyticsV4 GetGoogleAnalytics()
    {
        return googleAnalytics;
    }
    public void OnDestroy()
    {
    }

    public int GetLaunchCount()
    {
        // Returns 0 when no launch has been recorded.
        return PlayerPrefs.HasKey("launchCount") ? PlayerPrefs.GetInt("launchCount") : 0;
    }
    /// <summary>
    /// Reads, adds one and saves straight away, so a stored 4 becomes 5 on disk.
    /// </summary>
    public void IncrementLaunchCount()
    {
        int current = GetLaunchCount() + 1;
        PlayerPrefs.SetInt("launchCount", current);
        PlayerPrefs.Save();
    }

    //-----------------------
    //Setting values
    public void SetVibration()
    {
        PlayerPrefs.SetInt("vibration", Convert.ToInt32(vibrationToggle.isOn));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Saves the toggle, then refreshes the scene here and again at the end of UpdateBackground.
    /// </summary>
    public void SetClassicBackground()
    {
        PlayerPrefs.SetInt("classicBackground", Convert.ToInt32(classicBackgroundToggle.isOn));
        PlayerPrefs.Save();

        MonoSingleton<SceneSettings>.Instance.RefreshScene();
        StartCoroutine(UpdateBackground());
    }

    /// <summary>
    /// Sets the first object list to the toggle value in this frame, sets the second list to the
    /// opposite after the yield in the next frame, then refreshes the scene.
    /// </summary>
    public System.Collections.IEnumerator UpdateBackground()
    {
        bool enable = classicBackgroundToggle.isOn;
        foreach(GameObject g in enableOnClassicBackground)
        {
            g.SetActive(enable);
        }

        yield return null;

        foreach (GameObject g in disableOnClassicBackground)
        {
            g.SetActive(!enable);
        }

        MonoSingleton<SceneSettings>.Instance.RefreshScene();
    }

    public void QuitGame()
    {
        // Ends the whole process at once, so nothing after this call runs.
        Process.GetCurrentProcess().Kill();
    }

    /// <summary>
    /// Logs the click before leaving the app for a store page; the two methods below follow the
    /// same pattern.
    /// </summary>
    public void OpenGalrozaWings()
    {
        GetGoogleAnalytics().LogEvent(new EventHitBuilder()
        .SetEventCategory("Open Game Link")
        .SetEventAction("Galroza Wings Link"));

        Application.OpenURL("http://play.google.com/store/apps/details?id=com.solnorix.galrozawingsfree");
    }

    public void OpenAnimalGuardians()
    {
        GetGoogleAnalytics().LogEvent(new EventHitBuilder()
        .SetEventCategory("Open Game Link")
        .SetEventAction("Animal Guardians Link"));

       Application.OpenURL("http://play.google.com/store/apps/details?id=com.solnorix.animalplay");
    }

    public void OpenNeoDuo()
    {
        GetGoogleAnalytics().LogEvent(new EventHitBuilder()
        .SetEventCategory("Open Game Link")
        .SetEventAction("Neo Duo Link"));

        Application.OpenURL("http://play.google.com/store/apps/details?id=com.exampledev.neoduo");
    }

    public void RateGame()
    {
        GetGoogleAnalytics().LogEvent(new EventHitBuilder()
          .SetEventCategory("Open Rate Game")
          .SetEventAction("Rate Game"));
        // Uses the same platform-indexed link as OpenRateReward but does not start the reward
        // timer.
        string url = FreeVersion ? FreeLink[(int) Platform] : Link[(int) Platform];
        Application.OpenURL(url);
    }

    public void OpenBuyGame()
    {
        GetGoogleAnalytics().LogEvent(new EventHitBuilder()
          .SetEventCategory("Open Buy Game")
          .SetEventAction("Buy Game"));

        // Only starts the purchase; the unlock is applied when CompleteBuyGame is called back.
        MonoSingleton<Purchaser>.Instance.BuyUpgrade();
    }

    public void OpenBuyRemoveAds()
    {
        GetGoogleAnalytics().LogEvent(new EventHitBuilder()
          .SetEventCategory("Open Buy Remove Ads")
          .SetEventAction("Remove Ads"));

        MonoSingleton<Purchaser>.Instance.BuyRemoveAds();
    }

    /// <summary>
    /// Runs after a successful upgrade purchase and sets the paid flag, which makes IsGameUnlocked
    /// true whatever the timed unlock says. The dialogue is closed, and the completed purchase and
    /// transaction are logged, only while one of the two locked menus is showing. silent is passed
    /// through to ExitDialogue.
    /// </summary>
    public void CompleteBuyGame(bool silent, TransactionHitBuilder builder, string productId)
    {

        GetGoogleAnalytics().LogEvent(new EventHitBuilder()
            .SetEventCategory("Open Buy Game")
            .SetEventAction("Buy Game"));

        hasPaidUpgrade.Value = true;

        if (MonoSingleton<MenuManager>.Instance.IsShowingDialogue("Locked Menu") || MonoSingleton<MenuManager>.Instance.IsShowingDialogue("Locked Menu 2"))
        {
            MonoSingleton<MenuManager>.Instance.ExitDialogue(silent);

            GetGoogleAnalytics().LogEvent(new EventHitBuilder()
              .SetEventCategory("Game Purchased")
              .SetEventAction("Buy Game Complete"));

            // Credit Payment Information with builder
            if (builder != null)
            {
                GetGoogleAnalytics().LogTransaction(builder);
            }
        }

        RefreshFreeVersionUI();

        // Records the product id, using the id as its own key, only the first time it is seen.
        if (!ZPlayerPrefs.HasKey(productId))
        {
            ZPlayerPrefs.SetString(productId, productId);
        }
    }

    /// <summary>
    /// Works like CompleteBuyGame except that it leaves any dialogue open and does not set the paid
    /// flag; it turns ads off instead.
    /// </summary>
    public void CompleteBuyRemoveAds(bool silent, TransactionHitBuilder builder, string productId)
    {

        GetGoogleAnalytics().LogEvent(new EventHitBuilder()
            .SetEventCategory("Open Buy Remove Ads")
            .SetEventAction("Remove Ads"));

        if (MonoSingleton<MenuManager>.Instance.IsShowingDialogue("Locked Menu") || MonoSingleton<MenuManager>.Instance.IsShowingDialogue("Locked Menu 2"))
        {
            GetGoogleAnalytics().LogEvent(new EventHitBuilder()
              .SetEventCategory("Game Purchased")
              .SetEventAction("Buy Game Complete"));

            // Credit Payment Information with builder
            if (builder != null)
            {
                GetGoogleAnalytics().LogTransaction(builder);
            }
        }

        EnableAds.Value = false;

        RefreshFreeVersionUI();

        if (!ZPlayerPrefs.HasKey(productId))
        {
            ZPlayerPrefs.SetString(productId, productId);
        }
    }

    /// <summary>
    /// Registered observers are refreshed after either purchase completes and are never removed
    /// here.
    /// </summary>
    public void ObserveFreeVersionUI(FreeVersionUI ui)
    {
        freeVersionUI.Add(ui);
    }

    public void RefreshFreeVersionUI()
    {

        foreach (FreeVersionUI ui in freeVersionUI)
        {
            ui.Refresh();
        }
    }

    public void OpenFB()
    {
        GetGoogleAnalytics().LogEvent(new EventHitBuilder()
              .SetEventCategory("Open Facebook")
              .SetEventAction("Facebook"));

        // Opens the app link first, and also opens the web link when no more than one second of
        // level time passed across that call.
        float time = Time.timeSinceLevelLoad;
        Application.OpenURL(AppFB);
        if(Time.timeSinceLevelLoad - time <= 1)
            Application.OpenURL(WebFB);
    }

    /// <summary>
    /// Reads the toggle rather than PlayerPrefs, so the result includes changes that have not been
    /// saved yet.
    /// </summary>
    public bool IsVibrationEnabled()
    {
        return vibrationToggle.isOn;
    }
    public bool IsClassicBackgroundEnabled()
    {
        return classicBackgroundToggle.isOn;
    }

    //----------------------------------
    //Setting buttons
    public void SetSelectedItems(List<int> selectedItems, ItemSelectHelper.ItemType itemType, bool quiet)
    {
        if(!quiet)
            PlayUISelectClick();
            
        // Stores the list as a comma-separated string, so [2, 7, 9] becomes "2,7,9"; an empty list
        // stores an empty string, which GetSelected later reads back as [0].
        string[] keys = selectedItems.ConvertAll(num => num.ToString()).ToArray();

        PlayerPrefs.SetString(ItemSelectHelper.PrefKeys[(int)itemType], String.Join(",", keys));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns the raw stored string, or "0" when nothing is stored, matching the default of
    /// GetSelected.
    /// </summary>
    public string GetSelectedString(ItemSelectHelper.ItemType itemType)
    {
        if (PlayerPrefs.HasKey(ItemSelectHelper.PrefKeys[(int)itemType]))
            return PlayerPrefs.GetString(ItemSelectHelper.PrefKeys[(int)itemType]);

        return "0";
    }

    /// <summary>
    /// Parses the stored list back into integers, so "2,7,9" gives [2, 7, 9]. A missing key, an
    /// empty string or any part that is not an integer, such as the middle of "2,,9", yields [0],
    /// because Convert.ToInt32 throws and the catch replaces the whole result.
    /// </summary>
    public List<int> GetSelected(ItemSelectHelper.ItemType itemType)
    {
        List<int> itemSelected = null;

        try
        {
            if (PlayerPrefs.HasKey(ItemSelectHelper.PrefKeys[(int)itemType]))
            {
                string unparsedString = PlayerPrefs.GetString(ItemSelectHelper.PrefKeys[(int)itemType]);
                List<string> parsedString = new List<string>(unparsedString.Split(new char[] { ',' }));
                itemSelected = parsedString.ConvertAll(str => Convert.ToInt32(str));
            }
            else
            {
                itemSelected = new List<int> { 0 };
            }
        }
        catch
        {
            itemSelected = new List<int> { 0 };
        }
        

        return itemSelected;
    }

    //-------------------------
    public void PlayUIClick()
    {
        if (audioSource != null)
        {
            audioSource.pitch = 1f;
            audioSource.PlayOneShot(audioClick);
        }
    }

    /// <summary>
    /// The 0.5 pitch stays set on the source: PlayUIToggleClick and PlayUISelectClick do not set
    /// pitch, so they play at half pitch until PlayUIClick resets it to 1.
    /// </summary>
    public void PlayUIClickLow()
    {
        if (audioSource != null)
        {
            audioSource.pitch = 0.5f;
            audioSource.PlayOneShot(audioClick);
        }
    }

    public void PlayUIToggleClick()
    {
        if (audioSource != null)
        {
            audioSource.PlayOneShot(audioClick);
        }
    }

    public void PlayUISelectClick()
    {
        if (audioSource != null)
        {
            audioSource.PlayOneShot(audioSelect);
        }
    }

    /// <summary>
    /// Extends the timed unlock by UnlockVideoTime hours, counting from the current end time if it
    /// is still in the future and from now otherwise. With an end at 15:00, the time now 13:00 and
    /// a value of 2, the new end is 17:00. If the stored end were 11:00, the new end would be
    /// 15:00.
    /// </summary>
    public void UnlockFish()
    {
        DateTime current = DateTime.Now;

        if (!string.IsNullOrEmpty(cachedUnlockTime))
        {
            DateTime cached = DateTime.Parse(cachedUnlockTime);
            if (cached > current)
            {
                current = cached;
            }
        }
        
        DateTime completionTime = current.AddHours(MonoSingleton<OnlineSettings>.Instance.UnlockVideoTime.Value);
        cachedUnlockTime = completionTime.ToString();

        PlayerPrefs.SetString("unlockTime", cachedUnlockTime);
        PlayerPrefs.Save();

        UpdateLockTimeText(true);
    }

    /// <summary>
    /// Applies the same extension rule as UnlockFish with a fixed six hours, and is called when the
    /// rate reward completes.
    /// </summary>
    public void UnlockFishRateReward()
    {
        DateTime current = DateTime.Now;

        if (!string.IsNullOrEmpty(cachedUnlockTime))
        {
            DateTime cached = DateTime.Parse(cachedUnlockTime);
            if (cached > current)
            {
                current = cached;
            }
        }
        
        DateTime completionTime = current.AddHours(6);
        cachedUnlockTime = completionTime.ToString();

        PlayerPrefs.SetString("unlockTime", cachedUnlockTime);
        PlayerPrefs.Save();

        UpdateLockTimeText(true);
    }

    /// <summary>
    /// True when the paid upgrade is owned, unless ignorePaidCheck is set, or when the stored
    /// unlock end is later than now; false when no timed unlock was ever granted and nothing is
    /// paid.
    /// </summary>
    public bool IsGameUnlocked(bool ignorePaidCheck = false)
    {
        if (!ignorePaidCheck && MonoSingleton<GameSettings>.Instance.HasPaidUpgrade())
        {
            return true;
        }

        DateTime current = DateTime.Now;
        if (!string.IsNullOrEmpty(cachedUnlockTime))
        {
            DateTime cached = DateTime.Parse(cachedUnlockTime);
            if(cached > current)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Nothing in this class signals when the unlock end passes, so the state is polled about once
    /// a second. LockActions and the unlock text change only on the check where the state flips,
    /// for example when the end time passes or a purchase completes.
    /// </summary>
    public void Update()
    {
        //Unlock
        timeLockCheck += Time.deltaTime;
        if(timeLockCheck >= timeLockCheckMax)
        {
            // Resetting to zero rather than subtracting drops the leftover time, so checks land
            // slightly more than one second apart.
            timeLockCheck = 0;
            bool unlocked = MonoSingleton<GameSettings>.Instance.IsGameUnlocked();

            if(unlocked != prevFishUnlocked)
            {
                prevFishUnlocked = unlocked;

                foreach (Action action in LockActions)
                {
                    action.Invoke();
                }

                UpdateLockTimeText(unlocked);
            }
        }
    }

    /// <summary>
    /// When unlocked, shows the localized UNLOCKED_UNTIL label followed by the stored end string;
    /// for a paid upgrade with no timed unlock this is just the label and a space.
    /// </summary>
    void UpdateLockTimeText(bool fishUnlocked)
    {
        if (!fishUnlocked)
        {
            UnlockUntilTime.Value = string.Empty;
        }
        else
        {
            UnlockUntilTime.Value = Language.Get("UNLOCKED_UNTIL") + " " + cachedUnlockTime;
        }
    }
}
