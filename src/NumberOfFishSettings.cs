/*
 * Holds a fish count set in the inspector, defaulting to 10.
 */
using UnityEngine;

public class NumberOfFishSettings : MonoBehaviour {
    public int NumberOfFish = 10;
}
