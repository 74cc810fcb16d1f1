/*
 * At start, initialises the ads service with the Android game id and the inspector's test-mode
 * flag, if the platform supports ads and the service is not yet initialised.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsInit : MonoBehaviour
{
    [SerializeField]
    bool testMode;

    [SerializeField] string androidGameId = "YOUR_ANDROID_GAME_ID";
    string iosGameId = "YOUR_IOS_GAME_ID";

    void Start()
    {
        if (Advertisement.isSupported && !Advertisement.isInitialized)
        {
            Advertisement.Initialize(androidGameId, testMode);
        }
    }
}
