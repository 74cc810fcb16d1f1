/*
 * Each frame eases this object's rotation toward the device's roll about z from the shared
 * accelerometer singleton, optionally inverted.
 */
using UnityEngine;

public class AccelerometerRotate : MonoBehaviour
{
    public bool inverse;

    void Start()
    {
    }

    void Update()
    {
        Quaternion rot = Quaternion.Euler(0, 0, AccelerometerProcess.Instance.GetDeviceRotation().eulerAngles.z);

        // A Slerp factor of 0.2 per frame closes a fifth of the remaining angle each frame, which
        // smooths sensor jitter.
        transform.rotation = Quaternion.Slerp(transform.rotation, inverse ? Quaternion.Inverse(rot) : rot, 0.2f);
    }
}
