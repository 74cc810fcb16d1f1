/*
 * Development assertions: calls to these methods are compiled out unless BUILD_DEVELOPMENT or
 * UNITY_EDITOR is defined. A failed check throws a UnityException when in the editor and not
 * playing. Otherwise it logs the message and pauses the editor with Debug.Break. The vector,
 * quaternion and transform checks test each component through NotInvalidFloat.
 */
using System.Diagnostics;
using UnityEngine;

public class HLAssert
{
  [Conditional("BUILD_DEVELOPMENT")]
  [Conditional("UNITY_EDITOR")]
  public static void True(bool test, string message)
  {
    if (test == false)
    {
      if (Application.isEditor && !Application.isPlaying)
      {
        throw new UnityException(message);
      }

      DebugOutput.LogError(message);
      UnityEngine.Debug.Break();
    }
  }

  [Conditional("UNITY_EDITOR")]
  [Conditional("BUILD_DEVELOPMENT")]
  public static void Fail(string message)
  {
    True(false, message);
  }

  [Conditional("BUILD_DEVELOPMENT")]
  [Conditional("UNITY_EDITOR")]
  public static void NotInvalidFloat(float f, string msg)
  {
    // NaN is the only float value not equal to itself, so this fails on NaN but passes infinities.
    HLAssert.True((f == f), msg);
  }

  [Conditional("BUILD_DEVELOPMENT")]
  [Conditional("UNITY_EDITOR")]
  public static void NotInvalid(Vector3 v, string msg)
  {
    HLAssert.NotInvalidFloat(v.x, msg);
    HLAssert.NotInvalidFloat(v.y, msg);
    HLAssert.NotInvalidFloat(v.z, msg);
  }

  [Conditional("BUILD_DEVELOPMENT")]
  [Conditional("UNITY_EDITOR")]
  public static void NotInvalid(Quaternion q, string msg)
  {
    HLAssert.NotInvalidFloat(q.x, msg);
    HLAssert.NotInvalidFloat(q.y, msg);
    HLAssert.NotInvalidFloat(q.z, msg);
    HLAssert.NotInvalidFloat(q.w, msg);

  }

  [Conditional("BUILD_DEVELOPMENT")]
  [Conditional("UNITY_EDITOR")]
  public static void NotInvalid(Transform t, string msg)
  {
    NotInvalid(t.position, msg);
    NotInvalid(t.rotation, msg);
  }
}
