// Stand-in for UnityEngine's rendering, audio, particle and Android parts (nothing is drawn,
// played or called on a device here): they keep what the scripts set so that a run can read it.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Orthographic: ScreenToWorldPoint maps pixels through the position, orthographicSize and
    /// the Screen's aspect.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (Component c in Engine.components)
                    if (c is Camera camera && !c.destroyed && camera.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"))
                        return camera;
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 origin = transform.position;
            return new Vector3(
                origin.x + (position.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                origin.y + (position.y / Screen.height - 0.5f) * 2 * orthographicSize,
                origin.z + position.z);
        }

    }

    public class Material : Object
    {
        internal Material() { }

        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material materialField;

        public bool enabled { get; set; } = true;

        public Material material
        {
            get { return materialField ?? (materialField = new Material { name = name + " (Instance)" }); }
            set { materialField = value; }
        }

        public Material sharedMaterial { get { return material; } set { material = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>
    /// A blank texture of a size: the pixels are not kept.
    /// </summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        internal static Texture2D FromImageFile(string file)
        {
            byte[] head = new byte[24];
            using (FileStream stream = File.OpenRead(file))
                stream.ReadAtLeast(head, head.Length, false);
            // A PNG gives its size in the IHDR chunk; any other image is taken as 1x1.
            bool png = head[1] == 'P' && head[2] == 'N' && head[3] == 'G';
            return png ? new Texture2D(BigEndian(head, 16), BigEndian(head, 20)) : new Texture2D(1, 1);
        }

        static int BigEndian(byte[] b, int i)
        {
            return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
        }
    }

    public class Sprite : Object
    {
        Rect rect;
        float pixelsPerUnit;

        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            return new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture.name };
        }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
    }

    public class LightmapData
    {
        public Texture2D lightmapFar { get; set; }
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// The state last played (the stand-in keeps it in place of animating).
        /// </summary>
        public string playingState { get; private set; } = string.Empty;

        public void Play(string stateName)
        {
            playingState = stateName;
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName);
        }
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    /// <summary>
    /// Nothing is heard: PlayOneShot logs the clip and the pitch.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public float pitch { get; set; } = 1;

        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "AudioSource.PlayOneShot: {0} pitch {1:0.00}", clip != null ? clip.name : "null", pitch));
        }

    }

    /// <summary>
    /// Emit keeps what it emitted, so that a run can see it; nothing moves or fades.
    /// </summary>
    public class ParticleSystem : Component
    {
        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public float startLifetime { get; set; }
            public float rotation { get; set; }
            public Color32 startColor { get; set; }
        }

        public readonly List<EmitParams> emitted = new List<EmitParams>();

        // Nothing plays a system here; Emit alone does not.
        public bool isPlaying { get; }
        public Color startColor { get; set; } = Color.white;
        public int particleCount { get { return emitted.Count; } }

        public void Emit(EmitParams emitParams, int count)
        {
            for (int i = 0; i < count; i++)
                emitted.Add(emitParams);
        }

    }

    public class CanvasRenderer : Component
    {
        float alpha = 1;

        public float GetAlpha() { return alpha; }
        public void SetAlpha(float alpha) { this.alpha = alpha; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }

    /// <summary>
    /// No device: a call on a Java object is logged.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject.Call: " + className + "." + methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(className + "." + fieldName);
            return default(T);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
