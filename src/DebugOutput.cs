/// <summary>
/// The project's log calls, handed on to Unity's console.
/// </summary>
public static class DebugOutput
{
    public static void Log(string message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void LogWarning(string message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    public static void LogError(string message)
    {
        UnityEngine.Debug.LogError(message);
    }
}
