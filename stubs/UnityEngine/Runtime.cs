// Stand-in for UnityEngine's runtime services (no engine or device here): Time, Input, Screen,
// Application, Debug and the script attributes. The host (UnityEngine.Hosting.Player) sets them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSave = 52, HideAndDontSave = 61 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    /// <summary>
    /// Game time advances a fixed 1/60 s a frame.
    /// </summary>
    public static class Time
    {
        public const float FrameTime = 1f / 60f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            deltaTime = FrameTime;
            time += FrameTime;
            timeSinceLevelLoad += FrameTime;
        }

        internal static void LevelLoaded()
        {
            timeSinceLevelLoad = 0;
        }

        internal static void Restart()
        {
            time = deltaTime = timeSinceLevelLoad = 0;
            frameCount = 0;
        }
    }

    /// <summary>
    /// Input that the host sets for one frame (keys released, Fire1, touches) and the device's
    /// orientation and acceleration, which stay until changed.
    /// </summary>
    public static class Input
    {
        internal static readonly List<KeyCode> keysUp = new List<KeyCode>();
        internal static readonly List<Touch> frameTouches = new List<Touch>();
        internal static bool fire1;

        public static Vector3 mousePosition { get; internal set; }
        public static DeviceOrientation deviceOrientation { get; internal set; } = DeviceOrientation.Portrait;
        public static Vector3 acceleration { get; internal set; } = new Vector3(0, -1, 0);

        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static bool GetButtonDown(string buttonName) { return buttonName == "Fire1" && fire1; }

        public static int touchCount { get { return frameTouches.Count; } }

        public static Touch GetTouch(int index)
        {
            return frameTouches[index];
        }

        internal static void EndFrame()
        {
            keysUp.Clear();
            frameTouches.Clear();
            fire1 = false;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application
    {
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Nothing opens here: the URL is logged.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? condition : type + ": " + condition);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    /// <summary>
    /// Writes to the console and to Application.logMessageReceived.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) { Application.Log(Text(message), string.Empty, LogType.Log); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Application.Log(Text(message), string.Empty, LogType.Warning); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Application.Log(Text(message), string.Empty, LogType.Error); }
        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception);
        }

        /// <summary>
        /// Would pause the editor; there is none here, so the break is logged.
        /// </summary>
        public static void Break()
        {
            Application.Log("Debug.Break", string.Empty, LogType.Warning);
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] types;
        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { types = new[] { requiredComponent, requiredComponent2 }; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
        public AddComponentMenu(string menuName, int order) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }
}
