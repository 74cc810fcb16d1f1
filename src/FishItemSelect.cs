/*
 * Hands the whole list of selected fish to the fish pooler, or falls back to the default choice
 * when the selection is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class FishItemSelect : ItemSelect
{
    public override void OnItemChanged(List<GameObject> selected, List<int> selectedIds, bool quiet)
    {
        base.OnItemChanged(selected, selectedIds, quiet);

        // None
        if(selected.Count == 0)
        {
			SelectDefault();
			return;
        }

		FishPooler.Instance.SetFish(selected);
    }
}
