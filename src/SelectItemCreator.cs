/*
 * Fills the picker with one button per item, named by its index, and marks the first as the
 * default. In the free version, each item from noOfFreeItems on gets a locked twin from
 * freePrefab, and only one of each pair is active, depending on unlock state. UpdateSelectedLocked
 * is registered in GameSettings.LockActions so it can swap the pairs later and restore the saved
 * selection.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SelectItemCreator : MonoBehaviour {

	public int maxItems = 21;
	public int noOfFreeItems = 2;
	public GameObject prefab;
	public GameObject freePrefab;
	public ItemSelect itemSelect;
	public ItemSelectHelper.ItemType ItemSelectType;

	/// <summary>
	/// Parallel lists: entry i in each holds the locked twin and the real item for index i +
	/// noOfFreeItems.
	/// </summary>
	List<GameObject> lockedItems = new List<GameObject>();
	List<GameObject> unlockedItems = new List<GameObject>();

	// Use this for initialization
	public void Start () 
	{
		MonoSingleton<GameSettings>.Instance.LockActions.Add (UpdateSelectedLocked);

		StartCoroutine (SpawnItemIcons ());
	}

    private IEnumerator SpawnItemIcons()
	{
		GameObject itemContainer = itemSelect.ItemContainer;
		int total = itemContainer.transform.childCount;
		// Example: maxItems 21 with 30 children in the container gives 21 buttons; with 12
		// children, only 12.
		int max = System.Math.Min (maxItems, total);
		bool freeVersion = MonoSingleton<GameSettings>.Instance.FreeVersion;
		bool unlockItems = MonoSingleton<GameSettings>.Instance.IsGameUnlocked (false);
		List<int> selectedItems = MonoSingleton<GameSettings>.Instance.GetSelected (ItemSelectType);

        for (int i = 0; i < max; i++)
        {
			GameObject item = GameObject.Instantiate(prefab);
		
			item.transform.SetParent(this.gameObject.transform);
			item.name = i.ToString();

			GameObject locked = null;
		
			if(freeVersion  && i >= noOfFreeItems)
			{
				locked = GameObject.Instantiate(freePrefab);
			
				locked.transform.SetParent(this.gameObject.transform);
                locked.name = i.ToString();


                lockedItems.Add (locked);
				unlockedItems.Add (item);

                locked.SetActive (!unlockItems);
				item.SetActive(unlockItems);


			}else{
				// Only free items are reselected here; saved picks among lockable items are
				// handled by the UpdateSelectedLocked call after the loop.
				if(selectedItems.Contains(i))
				{
					itemSelect.SelectItem(item, true);
				}

			}

			if(i==0)
			{
                itemSelect.SetDefault(item);
            }

            // Yields a frame after indices 0, 5, 10 and so on, spreading creation over several
            // frames.
            if(i%5==0)
            {
                yield return null;
            }
		}
		UpdateSelectedLocked (selectedItems);

    }

    /// <summary>
    /// Used for LockActions; it reloads the saved selection from GameSettings.
    /// </summary>
    private void UpdateSelectedLocked()
    {
		UpdateSelectedLocked (null);
    }

	private void UpdateSelectedLocked(List<int> selectedFish)
	{
		bool freeVersion = MonoSingleton<GameSettings>.Instance.FreeVersion;
		// The paid version creates no twins, so there is nothing to swap.
		if (!freeVersion || lockedItems.Count == 0) {
				return;
		}

		GameObject itemContainer = itemSelect.ItemContainer;
		int total = itemContainer.transform.childCount;
		int max = System.Math.Min (maxItems, total);

		List<int> selectedItems = selectedFish != null ? selectedFish : MonoSingleton<GameSettings>.Instance.GetSelected (ItemSelectType);

		bool unlockItems = MonoSingleton<GameSettings>.Instance.IsGameUnlocked (false);

		// Example: 21 buttons with 2 free gives 19 pairs, and pair 0 is item "2".
		for (int i=0; i<max-noOfFreeItems; i++) {
		
			// The names follow the target state: itemLocked is always the one hidden and
			// itemUnlocked the one shown, so unlocked shows the real item and locked shows its
			// twin.
			GameObject itemLocked = unlockItems ? lockedItems[i] : unlockedItems[i] ;
			GameObject itemUnlocked = unlockItems ? unlockedItems[i] : lockedItems[i] ;

			if(selectedItems.Contains(i+noOfFreeItems) && unlockItems)
			{
				itemSelect.SelectItem(itemUnlocked,true);

				itemSelect.UnselectItem(itemLocked);
			}

			// While locked, neither member of a pair may stay selected.
			if(!unlockItems)
			{

				itemSelect.UnselectItem(itemLocked);
				itemSelect.UnselectItem(itemUnlocked);
			}
			
			itemLocked.SetActive(false);
			itemUnlocked.SetActive(true);
						
		}

		
	}

}
