/*
 * Applies a chosen background by sending its colours to the game options, and falls back to the
 * default choice when nothing is selected.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundItemSelect : ItemSelect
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

		// Only the first selected item counts, and it needs a BackgroundSettings component.
		BackgroundSettings bs = selected[0].GetComponent<BackgroundSettings>();
		GameOptions.Instance.SetTargetColour(bs.colour, bs.sandColour);
    }
}
