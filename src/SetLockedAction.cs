/*
 * At start, makes the attached Button open, on click, the parental gate of the selector for
 * itemSelectType through ItemSelectors.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;

public class SetLockedAction : MonoBehaviour {

	public ItemSelectHelper.ItemType itemSelectType;
	
	// Use this for initialization
	void Start () {
		GetComponent <Button>().onClick.AddListener (delegate {
			MonoSingleton<ItemSelectors>.Instance.ShowLockedDialog(this.itemSelectType);
		});
	}
}
