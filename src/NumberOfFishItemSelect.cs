/*
 * An empty selection reselects the default item. Otherwise the first selected item's
 * NumberOfFishSettings sets the pooler's fish count.
 */
using UnityEngine;
using System.Collections.Generic;

public class NumberOfFishItemSelect : ItemSelect {

	public override void OnItemChanged(List<GameObject> selected, List<int> selectedIds, bool quiet)
	{
		base.OnItemChanged (selected, selectedIds, quiet);

		if (selected.Count == 0) {
			SelectDefault();
			return;
		}

		MonoSingleton<FishPooler>.Instance.NumberOfFish = selected[0].GetComponent<NumberOfFishSettings>().NumberOfFish;
	}

}
