/*
 * An empty selection reselects the default item. Otherwise the scene settings switch to the
 * SceneId of the first selected item.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneItemSelect : ItemSelect {

	public override void OnItemChanged(List<GameObject> selected, List<int> selectedIds, bool quiet)
	{
		base.OnItemChanged (selected, selectedIds, quiet);

		if (selected.Count == 0) {
			SelectDefault();
			return;
		}

		MonoSingleton<SceneSettings>.Instance.SetScene (selected [0].GetComponent<SceneId> ().id);

	}

}
