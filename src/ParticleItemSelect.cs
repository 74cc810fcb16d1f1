/*
 * An empty selection reselects the default item. Otherwise the first selected item's
 * ParticlePlayer becomes the prefab the particle pooler spawns.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleItemSelect : ItemSelect {
	
	public override void OnItemChanged(List<GameObject> selected, List<int> selectedIds, bool quiet)
	{
		base.OnItemChanged (selected, selectedIds, quiet);

		if (selected.Count == 0) {
			SelectDefault();
			return;
		}

		MonoSingleton<ParticlePooler>.Instance.particlePrefab = selected [0].GetComponent<ParticlePlayer> ();
	}
}
