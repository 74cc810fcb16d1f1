/*
 * At start, deactivates its game object unless the running platform is in Platforms. Setting
 * disableForPlatform reverses this, so the listed platforms are the ones deactivated.
 */
using UnityEngine;

public class EnableForPlatform : MonoBehaviour {
	public RuntimePlatform[] Platforms = {RuntimePlatform.Android};
	public bool disableForPlatform = false;
	// Use this for initialization
	void Start () {
		bool found = false;
		foreach (RuntimePlatform platform in Platforms) {
				if(platform == Application.platform)
				{
					found = true;
					break;
				}
		}
		// Example: with Platforms holding only Android, the object stays active on Android and is
		// hidden elsewhere; with disableForPlatform set, it is hidden only on Android.
		if((!found && !disableForPlatform) || (found && disableForPlatform))
		{
			gameObject.SetActive(false);
		}
	}
}
