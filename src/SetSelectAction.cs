/*
 * At start, makes the attached Button pass its own game object, on click, to the selector for
 * itemSelectType as a non-quiet selection, so a click toggles it.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;


public class SetSelectAction : MonoBehaviour {

	public ItemSelectHelper.ItemType itemSelectType;

	// Use this for initialization
	void Start () {
		GetComponent <Button>().onClick.AddListener (delegate {
			MonoSingleton<ItemSelectors>.Instance.SelectItem (itemSelectType, gameObject, false);
		} );
	}
}
