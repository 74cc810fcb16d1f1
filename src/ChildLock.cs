using UnityEngine;

public class ChildLock : MonoSingleton<ChildLock> 
{
	private AndroidJavaObject activityTemp;
	AndroidJavaClass jc;

	public void Start()
	{
#if UNITY_ANDROID

		if (Application.platform == RuntimePlatform.Android)
		{
			jc = new AndroidJavaClass ("com.wroclawstudio.kioskmode.KioskActivity");
			activityTemp = jc.GetStatic<AndroidJavaObject> ("context");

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
			if (activityTemp == null) {
				activityTemp = jc.GetStatic<AndroidJavaObject> ("context");
			}
				activityTemp.Call ("stopLock");
		}
#endif

	}
	
	private void StartLock()
	{
#if UNITY_ANDROID
		
		if (Application.platform == RuntimePlatform.Android)
		{
			if (activityTemp == null) {
				activityTemp = jc.GetStatic<AndroidJavaObject> ("context");
			}
			activityTemp.Call ("startLock");
		}
#endif

	}
}
