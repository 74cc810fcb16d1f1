/*
 * Routes calls for an ItemType to one of the five selectors. The enum value cast to int indexes
 * the array built in Awake, so each ItemType value must equal its selector's position there.
 */
using UnityEngine;

public class ItemSelectors : MonoSingleton<ItemSelectors> {
	public FishItemSelect FishSelector;
	public ParticleItemSelect ParticleSelector;
	public BackgroundItemSelect BackgroundSelector;
	public NumberOfFishItemSelect NumberOfFishSelector;
	public SceneItemSelect SceneSelector;
	ItemSelect[] itemSelectors;

	protected override void Awake()
	{
		base.Awake ();
		// Order here is Fish, Particle, Background, NumberOfFish, Scene, matching indices 0 to 4.
		itemSelectors = new ItemSelect[] {FishSelector, ParticleSelector,BackgroundSelector, NumberOfFishSelector, SceneSelector};
	}

	public GameObject GetItemContainer(ItemSelectHelper.ItemType itemSelectType)
	{
		return itemSelectors [(int)itemSelectType].ItemContainer;
	}

	public void SelectItem(ItemSelectHelper.ItemType itemSelectType, GameObject item, bool quiet)
	{
		itemSelectors [(int)itemSelectType].SelectItem (item, quiet);
	}

	public void ShowLockedDialog(ItemSelectHelper.ItemType itemSelectType)
	{
		itemSelectors [(int)itemSelectType].ShowLockedDialog ();
	}
}
