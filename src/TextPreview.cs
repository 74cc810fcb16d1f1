/*
 * Copies onto the attached Text the label of the container child whose index is this object's
 * parent name. Index names come from SelectItemCreator's buttons.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextPreview : MonoBehaviour {

	public ItemSelectHelper.ItemType itemSelectType;

	public void Start()
	{
		GameObject container = MonoSingleton<ItemSelectors>.Instance.GetItemContainer(itemSelectType);

		// The parent name must parse as an integer, otherwise this throws.
		int index = int.Parse(this.gameObject.transform.parent.name);


		// Indices beyond the container, and children without a Text, leave the label unchanged.
		if (index >= container.transform.childCount)
		{
			return;
		}

		GameObject item = container.transform.GetChild(index).gameObject;

		Text text = item.GetComponent<Text>();

		if (text != null)
		{
			GetComponent<Text>().text = text.text;
		}

	}



}
