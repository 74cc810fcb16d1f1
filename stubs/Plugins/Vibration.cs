// Stand-in for the Vibration plug-in (no vibrator here): reports a vibrator on phones and logs vibrations.
using UnityEngine;

public static class Vibration
{
    public static bool HasVibrator() =>
        Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;

    public static void Vibrate(long milliseconds)
    {
        if (HasVibrator()) Debug.Log($"Vibration: {milliseconds} ms");
    }
}
