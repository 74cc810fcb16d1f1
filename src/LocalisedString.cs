/*
 * At Start, replaces the attached Text's content once with the string Language.Get returns for
 * key.
 */
using UnityEngine;

using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalisedString : MonoBehaviour {

	public string key = string.Empty;
	// Use this for initialization
	void Start () {
		GetComponent<Text> ().text = Language.Get (key);
	}
}
