/*
 * Holds remotely tuned ad and popup settings as bindable values, restores them from the last saved
 * copy at start, then fetches a JSON settings file again and again. Start seeds each value from
 * ZPlayerPrefs or a built-in default, then starts a loop that repeatedly runs CheckStatusOnce.
 * Each cycle downloads SettingsUrl and applies it through ProcessJson, which also saves it, then
 * requests ConnectionCheckUrl to set InternetConnection. A failed download or an unreadable body
 * leaves the current values as they are.
 */
using UnityEngine;
using System.Collections;
using Galroza.UI.Binding;

public class OnlineSettings : MonoSingleton<OnlineSettings>
{
    /// <summary>
    /// Members are listed in the same order as PrefKeys.
    /// </summary>
    public enum SecurePrefType
    {
        SplashFade,
        FirstMenuPopup,
        DisableAdsOnVideoWatch,
        UnlockVideoTime,
        MinSecondsBetweenAds,
        DelayPopupToMinAppLoads,
        DelayInterstitialsToMinAppLoads
    }
    /// <summary>
    /// These are the live values, filled first from saved prefs and then replaced by each
    /// successful fetch.
    /// </summary>
    public Bindable<bool> SplashFade = new Bindable<bool>();
    public Bindable<bool> FirstMenuPopup = new Bindable<bool>();
    public Bindable<bool> DisableAdsOnVideoWatch = new Bindable<bool>();
    public Bindable<int> UnlockVideoTime = new Bindable<int>();
    public Bindable<int> MinSecondsBetweenAds = new Bindable<int>();
    public Bindable<int> DelayPopupToMinAppLoads = new Bindable<int>();
    public Bindable<int> DelayInterstitialsToMinAppLoads = new Bindable<int>();
    /// <summary>
    /// Set from the second request of each check cycle: true if it succeeded, false if it failed.
    /// </summary>
    public Bindable<bool> InternetConnection = new Bindable<bool>();

    /// <summary>
    /// Seconds between the end of one check cycle and the start of the next.
    /// </summary>
    public float CheckSettingsInterval = 10.0f;

    public string SettingsUrl = "http://settings.example/fish/settings.json";
    public string ConnectionCheckUrl = "http://google.com";

    /// <summary>
    /// Shape of the downloaded JSON; JsonUtility fills the fields whose names match its keys.
    /// </summary>
    public class Settings
    {
        public int delayPopupToMinAppLoads;
        public int delayInterstitialsToMinAppLoads;
        public bool splashFade = true;
        public bool firstMenuPopup = true;
        public bool disableAdsOnVideoWatch = true;
        public int unlockVideoTime = 3;
        public int minSecondsBetweenAds = 180;
    }

    /// <summary>
    /// Save keys at indices 0 to 6, in the same order that Start reads and ProcessJson writes them.
    /// </summary>
    public static string[] PrefKeys = 
    { 
        "SplashFade", "FirstMenuPopup", "DisableAdsOnVideoWatch",
        "UnlockVideoTime", "MinSecondsBetweenAds", "DelayPopupToMinAppLoads", "DelayInterstitialsToMinAppLoads"
    };

	void Start ()
    {
        // Booleans are saved as ints, and Convert.ToBoolean turns any nonzero int back into true.
        if (ZPlayerPrefs.HasKey(PrefKeys[0]))
        {
            SplashFade.Value = System.Convert.ToBoolean(ZPlayerPrefs.GetInt(PrefKeys[0]));
        }
        else
        {
            SplashFade.Value = true;
        }

        if (ZPlayerPrefs.HasKey(PrefKeys[1]))
        {
            FirstMenuPopup.Value = System.Convert.ToBoolean(ZPlayerPrefs.GetInt(PrefKeys[1]));
        }
        else
        {
            FirstMenuPopup.Value = true;
        }

        if (ZPlayerPrefs.HasKey(PrefKeys[2]))
        {
            DisableAdsOnVideoWatch.Value = System.Convert.ToBoolean(ZPlayerPrefs.GetInt(PrefKeys[2]));
        }
        else
        {
            DisableAdsOnVideoWatch.Value = true;
        }

        if (ZPlayerPrefs.HasKey(PrefKeys[3]))
        {
            UnlockVideoTime.Value = ZPlayerPrefs.GetInt(PrefKeys[3]);
        }
        else
        {
            // Each default here matches the field default in Settings: true for the three flags,
            // 3, 180, and 0 for both delays.
            UnlockVideoTime.Value = 3;
        }

        if (ZPlayerPrefs.HasKey(PrefKeys[4]))
        {
            MinSecondsBetweenAds.Value = ZPlayerPrefs.GetInt(PrefKeys[4]);
        }
        else
        {
            MinSecondsBetweenAds.Value = 180;
        }

        if (ZPlayerPrefs.HasKey(PrefKeys[5]))
        {
            DelayPopupToMinAppLoads.Value = ZPlayerPrefs.GetInt(PrefKeys[5]);
        }
        else
        {
            DelayPopupToMinAppLoads.Value = 0;
        }

        if (ZPlayerPrefs.HasKey(PrefKeys[6]))
        {
            DelayInterstitialsToMinAppLoads.Value = ZPlayerPrefs.GetInt(PrefKeys[6]);
        }
        else
        {
            DelayInterstitialsToMinAppLoads.Value = 0;
        }

        // The button text is formatted once, from the saved or default unlock time; a later fetch
        // does not reformat it here.
        GameSettings.Instance.WatchVideoString.Value = string.Format(Language.Get("BUTTON_VIDEO"), OnlineSettings.Instance.UnlockVideoTime.Value);

        // The app is assumed to be online until the first connection check says otherwise.
        InternetConnection.Value = true;

        // Update ads here
        Ads.Instance.MinSecondsBetweenShowingAd = MinSecondsBetweenAds.Value;

        // Runs for the life of this object, one settings fetch and one connection check per cycle.
        StartCoroutine(CheckStatusAsync());
    }

    public void RetryCheckStatus()
    {
        // Starts one extra cycle beside the periodic loop; the loop's own timing is not reset.
        StartCoroutine(CheckStatusOnce());
    }

    IEnumerator CheckStatusOnce()
    {
        WWW www = new WWW(SettingsUrl);
        yield return www;

        // A null error means the request completed; only then is the body parsed.
        if (www.error == null)
        {
            // A body that isn't JSON is a failed fetch too.
            try
            {
                ProcessJson(www.text);
            }
            catch (System.ArgumentException e)
            {
                Debug.Log("ERROR: " + e.Message);
            }
        }
        else
        {
            Debug.Log("ERROR: " + www.error);
        }
        // Disposed before the variable is reused for the second request.
        www.Dispose();

        // Check internet
        www = new WWW(ConnectionCheckUrl);
        yield return www;

        // Only whether this request succeeds matters; its body is not read.
        if (www.error == null)
        {
            InternetConnection.Value = true;
        }
        else
        {
            InternetConnection.Value = false;
            Debug.Log("ERROR: " + www.error);
        }
        www.Dispose();
    }

    // Co-Routine
    IEnumerator CheckStatusAsync()
    {
        while (true)
        {
            // Yielding the nested enumerator runs the whole cycle before the wait starts, so the
            // period is request time plus CheckSettingsInterval; two 1 s requests with 10 s give
            // 12 s.
            yield return CheckStatusOnce();

            yield return new WaitForSeconds(CheckSettingsInterval);
        }
    }

    void ProcessJson(string jsonString)
    {
        // Malformed JSON throws ArgumentException here, before any value is changed, and
        // CheckStatusOnce catches it.
        Settings playerInfo = JsonUtility.FromJson<Settings>(jsonString);

        SplashFade.Value = playerInfo.splashFade;
        FirstMenuPopup.Value = playerInfo.firstMenuPopup;
        DisableAdsOnVideoWatch.Value = playerInfo.disableAdsOnVideoWatch;
        UnlockVideoTime.Value = playerInfo.unlockVideoTime;
        MinSecondsBetweenAds.Value = playerInfo.minSecondsBetweenAds;
        DelayPopupToMinAppLoads.Value = playerInfo.delayPopupToMinAppLoads;
        DelayInterstitialsToMinAppLoads.Value = playerInfo.delayInterstitialsToMinAppLoads;

        // Every value is saved back, so the next Start restores the last fetched settings even
        // when offline; bools are stored as 0 or 1.
        ZPlayerPrefs.SetInt(PrefKeys[0], System.Convert.ToInt32(SplashFade.Value));
        ZPlayerPrefs.SetInt(PrefKeys[1], System.Convert.ToInt32(FirstMenuPopup.Value));
        ZPlayerPrefs.SetInt(PrefKeys[2], System.Convert.ToInt32(DisableAdsOnVideoWatch.Value));
        ZPlayerPrefs.SetInt(PrefKeys[3], UnlockVideoTime.Value);
        ZPlayerPrefs.SetInt(PrefKeys[4], MinSecondsBetweenAds.Value);
        ZPlayerPrefs.SetInt(PrefKeys[5], DelayPopupToMinAppLoads.Value);
        ZPlayerPrefs.SetInt(PrefKeys[6], DelayInterstitialsToMinAppLoads.Value);
    }
}
