using UnityEngine;

// Singleton pattern for obtaining current Accelerometer Device Rotation.
public class AccelerometerProcess : MonoSingleton<AccelerometerProcess>
{
    // Current Device Rotation
    Quaternion deviceRotation = Quaternion.identity;

    //* Update deviceRotation information
    public void Update()
    {
        // Sampled once per frame. Readers whose Update runs earlier see last frame's value.
        deviceRotation = DeviceRotation.Get();
    }

    public Quaternion GetDeviceRotation()
    {
        return deviceRotation;
    }
}
