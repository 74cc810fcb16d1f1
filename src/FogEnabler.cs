/*
 * Switches scene fog to the enable value only while this camera renders, then restores the
 * previous setting.
 */
using UnityEngine;

public class FogEnabler : MonoBehaviour {
	public bool enable = true;
	private bool revertFogState;
	
	public void OnPreRender() {
		revertFogState = RenderSettings.fog;
		RenderSettings.fog = enable;
	}
	
	public void OnPostRender() {
		RenderSettings.fog = revertFogState;
	}
}
