using UnityEngine;

public class ChildLock : MonoSingleton<ChildLock> 
{
	private AndroidJavaObject kioskActivity;
	AndroidJavaClass kioskActivityClass;

	public void Start()
	{
#if UNITY_ANDROID

		if (Application.platform == RuntimePlatform.Android)
		{
			kioskActivityClass = new AndroidJavaClass ("com.wroclawstudio.kioskmode.KioskActivity");
			kioskActivity = kioskActivityClass.GetStatic<AndroidJavaObject> ("context");

		}
#endif
    }

	public void TurnImmersiveModeOff()
	{
		StopLock();
		
	}

	public void TurnImmersiveModeOn()
	{
		StartLock(); 
	}

	private void StopLock()
	{
#if UNITY_ANDROID
		
		if (Application.platform == RuntimePlatform.Android)
		{
			if (kioskActivity == null) {
				kioskActivity = kioskActivityClass.GetStatic<AndroidJavaObject> ("context");
			}
				kioskActivity.Call ("stopLock");
		}
#endif

	}
	
	private void StartLock()
	{
#if UNITY_ANDROID
		
		if (Application.platform == RuntimePlatform.Android)
		{
			if (kioskActivity == null) {
				kioskActivity = kioskActivityClass.GetStatic<AndroidJavaObject> ("context");
			}
			kioskActivity.Call ("startLock");
		}
#endif

	}
}
