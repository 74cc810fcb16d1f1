/*
 * At start, opens the main menu and shows the welcome dialogue on every launchCountWelcome-th
 * launch, then counts this launch.
 */
using UnityEngine;

public class OpenInitialMenu : MonoBehaviour {
	public GameObject MainMenu;
	public GameObject WelcomeMenu;

	// Use this for initialization
	void Start () {
		int loadCount = MonoSingleton<GameSettings>.Instance.GetLaunchCount ();
	
		MonoSingleton<MenuManager>.Instance.ChangeMenuSilent(MainMenu);

		// The count is read before the increment; e.g. with launchCountWelcome 5, counts 5 and 10
		// show the dialogue, and the first launch (0) never does.
		if (loadCount > 0 && (loadCount % MonoSingleton<GameSettings>.Instance.launchCountWelcome == 0)) {			
			MonoSingleton<MenuManager>.Instance.ShowDialogueSilent(WelcomeMenu);
		}

		MonoSingleton<GameSettings>.Instance.IncrementLaunchCount ();
	}
}
