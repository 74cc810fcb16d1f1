/*
 * While the screen is touched, calls Vibration.Vibrate(100) at most once per minTimeForVibrate
 * seconds, if the settings enable vibration.
 */
using UnityEngine;

public class Vibrator : MonoBehaviour
{
    private float minVibrateTimer;
    public float minTimeForVibrate = 0.1f;

    void Start()
    {
        // Starting the timer at the limit lets the first touch vibrate at once.
        minVibrateTimer = minTimeForVibrate;
    }

    void Update()
    {
        if (minVibrateTimer >= minTimeForVibrate)
        {
            if (Input.touchCount > 0 )
            {
                minVibrateTimer = 0;
                if (MonoSingleton<GameSettings>.Instance.IsVibrationEnabled())
                {
                    Vibration.Vibrate(100);
                }
            }
        }
        else
        {
            minVibrateTimer += Time.deltaTime;
        }

    }

}
