using UnityEngine;

public class OpenExitMenu : MonoBehaviour {
	/// <summary>
	/// Holds the exit menu reference only; no behaviour runs yet.
	/// </summary>
	public GameObject ExitMenu;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
