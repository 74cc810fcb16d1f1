// Stand-in for the Unity Ads SDK (no ad service here): ads become ready 2 s after Initialize; Show answers Skipped unless a test asks for Finished.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        static float initTime;
        static bool finishNext;

        static Advertisement() { UnityEngine.Hosting.Player.Resetting += Reset; }

        static void Reset() { isInitialized = false; initTime = 0f; finishNext = false; }

        public static bool isSupported =>
            Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            initTime = Time.time;
            Debug.Log($"Advertisement.Initialize: {gameId}, test mode {testMode}");
        }

        public static bool IsReady(string placementId) => isInitialized && Time.time - initTime >= 2f;

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = finishNext ? ShowResult.Finished : ShowResult.Skipped;
            finishNext = false;
            Debug.Log($"Advertisement.Show: {placementId} -> {result}");
            // The result callback runs at once, inside Show, with no readiness check; the Unity
            // Ads SDK reports the result later, when the ad closes.
            options?.resultCallback?.Invoke(result);
        }

        public static void FinishNextVideoForTest() { finishNext = true; }
    }

    public class ShowOptions { public Action<ShowResult> resultCallback; }

    public enum ShowResult { Failed, Skipped, Finished }
}
