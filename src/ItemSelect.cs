/*
 * Base for the item pickers. It keeps the selected buttons in selectedUI and tints them with
 * selectColour. After each change, it turns the button names into child indices of ItemContainer,
 * stores those ids in GameSettings and passes the matching children to OnItemChanged for
 * subclasses to apply. Awake must run before any selection call, since it creates the list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public abstract class ItemSelect : MonoBehaviour {
	public GameObject ItemContainer;
	public ParentalGateAction action;
	private List<GameObject> selectedUI;
	public ItemSelectHelper.ItemType ItemSelectType;
	public Color selectColour = Color.green;
	public bool multiselect = true;

	private GameObject defaultItem;
	
	protected void Awake()
	{
		selectedUI = new List<GameObject>();
	}

	public void SetDefault(GameObject defaultItem)
	{
		this.defaultItem = defaultItem;
	}

	public void SelectDefault()
	{
		SelectItem(this.defaultItem, true);
	}
	
	public void UnselectItem(GameObject chosen)
	{
		// With single select, the only selected item cannot be cleared, so one item always stays
		// chosen.
		if(selectedUI.Contains(chosen))
		{
			if(!multiselect && selectedUI.Count == 1)
			{
				return;
			}

			RemoveItem(chosen);
		}
		// This runs even when chosen was not selected, so the stored selection is rewritten
		// quietly either way.
		UpdateSelected(true);
	}

	/// <summary>
	/// Toggles the item: picking a selected item removes it. With single select, picking a new item
	/// replaces the old one; e.g. selected [2], pick 5, gives [5].
	/// </summary>
	public void SelectItem(GameObject chosen, bool quiet)
	{
		if(selectedUI.Contains(chosen))
		{
			if(!multiselect && selectedUI.Count == 1)
			{
				return;
			}

			RemoveItem(chosen);
		}else{
			if(!multiselect && selectedUI.Count >= 1)
			{
				RemoveItem(selectedUI[0]);
			}
			Button btn = chosen.GetComponent<Button> ();
			btn.image.color = selectColour;
			
			selectedUI.Add(chosen);
		}
		UpdateSelected(quiet);
	}

	private void RemoveItem(GameObject chosen)
	{
		Button btn = chosen.GetComponent<Button> ();
		btn.image.color = Color.white;
		
		selectedUI.Remove(chosen);
	}
	
	private void UpdateSelected(bool quiet)
	{
		List<GameObject> children = new List<GameObject> ();
		List<int> childrenIds = new List<int> ();

		//get available things
		for (int i = 0; i < selectedUI.Count; i++) {
			// Each button must be named with the integer index of its item in ItemContainer,
			// otherwise int.Parse throws.
			int index = int.Parse(selectedUI[i].name);
			childrenIds.Add(index);
			children.Add(ItemContainer.transform.GetChild(index).gameObject);
		}

		MonoSingleton<GameSettings>.Instance.SetSelectedItems (childrenIds, ItemSelectType, quiet);

		OnItemChanged (children, childrenIds , quiet);
	}

	public virtual void OnItemChanged(List<GameObject> selected, List<int> selectedIds,bool quiet)
	{

	}

	public void ShowLockedDialog()
	{
        MonoSingleton<MenuManager>.Instance.ShowParentalGate(action);
	}
}
