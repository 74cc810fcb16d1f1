using UnityEngine;

public class ParentalGateAction : MonoBehaviour {
	public GameObject ActionObject;
	
	public enum ActionType{
		OpenFB,
		OpenBuy,
		OpenRate,
		ChangeMenu,
		ShowDialogue
	}
	
	public ActionType Action = ActionType.ChangeMenu;

	public void PerformAction()
	{
		switch (Action) {
		case ActionType.ChangeMenu:
			// The gate is closed first: a change asked with a dialogue open only closes it.
			MonoSingleton<MenuManager>.Instance.ExitDialogue(true);
			MonoSingleton<MenuManager>.Instance.ChangeMenu(ActionObject);
			break;
        case ActionType.ShowDialogue:
            MonoSingleton<MenuManager>.Instance.ShowDialogue(ActionObject);
            break;
        // External actions return to the default menu after opening.
        case ActionType.OpenBuy:
			MonoSingleton<GameSettings>.Instance.OpenBuyGame();
			//Change back to default menu
			MonoSingleton<MenuManager>.Instance.ExitDialogue(true);
			break;
		case ActionType.OpenFB:
			MonoSingleton<GameSettings>.Instance.OpenFB();
			//Change back to default menu
			MonoSingleton<MenuManager>.Instance.ExitDialogue(true);
			break;
		case ActionType.OpenRate:
			MonoSingleton<GameSettings>.Instance.RateGame();
			//Change back to default menu
			MonoSingleton<MenuManager>.Instance.ExitDialogue(true);
			break;
		default:
			break;
		}
	}
}
