/*
 * Spawns NumberOfFish fish from the selected prefabs over several frames and removes them on
 * request. CreateFish gives each prefab an equal share, then fills the leftover with random
 * prefabs. Each fish gets a distinct depth drawn at random from evenly spaced slots between StartZ
 * and EndZ. Every spawned fish is parented, scaled, given its depth through FishAI3D.SetZ and
 * recorded so EndFish can destroy it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FishPooler : MonoSingleton<FishPooler> {

    public List<GameObject> selectedFish;
    public GameObject FishCountainer;
    public int NumberOfFish = 10;

    public float StartZ = 2;
    public float EndZ = 50;

    public float fishScale = 1;

    private List<GameObject> fish = new List<GameObject>();

    public void StartFish()
    {
        if(selectedFish.Count == 0)
        {
            // With nothing selected, this asks the fish selector to select its default before
            // spawning starts.
            MonoSingleton<ItemSelectors>.Instance.FishSelector.SelectDefault();
        }

        StartCoroutine(CreateFish());
    }

    public void EndFish()
    {
        // Stops a CreateFish still running, so no fish appears after the clear.
        StopAllCoroutines();
        DestroyFish();
    }

    public void SetFish(List<GameObject> selectedFish)
    {
        this.selectedFish = selectedFish;
    }

    void DestroyFish()
    {
        for (int i = 0; i < fish.Count; i++)
        {
            Destroy(fish[i]);
        }

        fish.Clear();
    }

    IEnumerator CreateFish()
    {
        int uniqueFishCount = selectedFish.Count;
         
        // The slots start one step above StartZ and end at EndZ; for 2 to 50 with 10 fish they are
        // 6.8, 11.6 … 50.
        float zIncrement = (EndZ - StartZ) / NumberOfFish;
        // For example, 10 fish and 3 prefabs give 3 of each plus 1 random extra.
        int noOfEachFishSelected = NumberOfFish / uniqueFishCount;

        int remainder = NumberOfFish % uniqueFishCount;

        //z spawn positions
        float z = StartZ;
        List<float> zs = new List<float>();
        for (int i = 0; i < NumberOfFish; i++)
        {
            z += zIncrement;
            zs.Add(z);

        }

        for (int i = 0; i < uniqueFishCount; i++)
        {
            for (int j = 0; j < noOfEachFishSelected; j++)
            {
                GameObject fishPrefab = selectedFish[i];
                GameObject newFish = Instantiate(fishPrefab);


                float fishZ = GetZ(ref zs);


                SpawnFish(fishZ, newFish);
                // Yielding on every other fish spreads the instantiation cost over frames.
                if (j % 2 == 0)
                {
                    yield return null;
                }
            }
            if (i % 2 == 0)
            {
                yield return null;
            }
        }

        for (int i = 0; i < remainder; i++)
        {
            GameObject fishPrefab = selectedFish[Random.Range(0, selectedFish.Count)];
            GameObject newFish = Instantiate(fishPrefab);

            float fishZ = GetZ(ref zs);
            SpawnFish(fishZ, newFish);

            if (i % 2 == 0)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// The slot is removed once drawn, so no two fish share a depth. The share and remainder loops
    /// draw exactly NumberOfFish times, which empties the list.
    /// </summary>
    private static float GetZ(ref List<float> zs)
    {
        int zId = Random.Range(0, zs.Count);
        float fishZ = zs[zId];
        zs.RemoveAt(zId);
        return fishZ;
    }

    private void SpawnFish(float z, GameObject newFish)
    {
        newFish.transform.SetParent(FishCountainer.transform);
        // Only x and y of this start position matter, because FishAI3D replaces z with the depth
        // passed to SetZ.
        newFish.transform.position = Vector3.zero;
        newFish.transform.localScale = new Vector3(fishScale, fishScale, fishScale);

        newFish.GetComponent<FishAI3D>().SetZ(z);

        fish.Add(newFish);
    }
}
