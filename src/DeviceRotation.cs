using UnityEngine;

/// <summary>
/// The device's rotation, read from its accelerometer: gravity gives the roll about z (0 when
/// held upright) and the tilt about x.
/// </summary>
public static class DeviceRotation
{
    public static Quaternion Get()
    {
        Vector3 gravity = Input.acceleration;

        float roll = Mathf.Atan2(-gravity.x, -gravity.y) * Mathf.Rad2Deg;
        float pitch = Mathf.Atan2(gravity.z, Mathf.Sqrt(gravity.x * gravity.x + gravity.y * gravity.y)) * Mathf.Rad2Deg;

        return Quaternion.Euler(pitch, 0, roll);
    }
}
