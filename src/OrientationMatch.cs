using UnityEngine;

public class OrientationMatch : MonoBehaviour {
	public DeviceOrientation previousOrientation;
	/// <summary>
	/// Indexed by the DeviceOrientation value cast to int, so the array needs one entry per enum
	/// member, seven here.
	/// </summary>
	public float[] rotation = new float[7] { 0, 90, 270, 180, 0, 0, 0};

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		DeviceOrientation orientation = Input.deviceOrientation;
		if (orientation != previousOrientation) {
			previousOrientation = orientation;
			transform.rotation = Quaternion.AngleAxis (rotation[(int) previousOrientation], Vector3.forward);
		}
	}
}
