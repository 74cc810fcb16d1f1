// Stand-in for UnityEngine's data services (no engine here): PlayerPrefs kept in a file, WWW as a
// real HTTP GET, JsonUtility, Resources read from a folder, and additive scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Kept in memory and written to playerprefs.json in the host's folder on Save, so that a
    /// second run sees the first run's values.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();
        static string file;

        internal static void UseFolder(string folder)
        {
            file = folder == null ? null : Path.Combine(folder, "playerprefs.json");
            values = file != null && File.Exists(file)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                : new Dictionary<string, JsonElement>();
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }

        public static void SetInt(string key, int value) { values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { values[key] = JsonSerializer.SerializeToElement(value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static void Save()
        {
            if (file == null)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// Fills the public fields that the JSON names; the others keep their initial values.
        /// Text that isn't JSON throws ArgumentException, as Unity's parser does.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            try
            {
                return JsonSerializer.Deserialize<T>(json, options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

    }

    /// <summary>
    /// A real HTTP GET, done when made; error is null on success and the reason otherwise.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public string url { get; }
        public string text { get; }
        public byte[] bytes { get; }
        public string error { get; }
        public bool isDone { get { return true; } }
        public override bool keepWaiting { get { return !isDone; } }

        public WWW(string url)
        {
            this.url = url;
            bytes = new byte[0];
            text = string.Empty;
            try
            {
                using (HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult())
                {
                    bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    text = System.Text.Encoding.UTF8.GetString(bytes);
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        public void Dispose() { }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    /// <summary>
    /// Loads a file under the host's resources folder by its path without extension: text gives
    /// a TextAsset, an image a blank Texture2D of its size; null when there is none.
    /// </summary>
    public static class Resources
    {
        static readonly string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly string[] textExtensions = { ".txt", ".json", ".xml", ".csv", ".bytes", ".html", ".md" };

        public static Object Load(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(folder, path));
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir))
                return null;
            foreach (string file in Directory.GetFiles(dir, name + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) != name)
                    continue;
                Object asset;
                if (Array.IndexOf(textExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
                    asset = new TextAsset(File.ReadAllText(file));
                else
                    asset = Texture2D.FromImageFile(file);
                asset.name = name;
                return asset;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Load(path);
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }
    }

    /// <summary>
    /// Done after a few frames.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        readonly int doneFrame;

        internal AsyncOperation(int frames)
        {
            doneFrame = Time.frameCount + frames;
        }

        public bool isDone { get { return Time.frameCount >= doneFrame; } }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>
    /// The content scenes hold nothing here (engine scenes are not written): loading and
    /// unloading keep the list of loaded build indexes.
    /// </summary>
    public static class SceneManager
    {
        internal static readonly List<int> loaded = new List<int>();

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                loaded.Clear();
            loaded.Add(sceneBuildIndex);
            Debug.Log("SceneManager: scene " + sceneBuildIndex + " loading (" + mode + ")");
            return new AsyncOperation(3);
        }

        public static bool UnloadScene(int sceneBuildIndex)
        {
            Debug.Log("SceneManager: scene " + sceneBuildIndex + " unloaded");
            return loaded.Remove(sceneBuildIndex);
        }

        public static bool IsLoaded(int sceneBuildIndex)
        {
            return loaded.Contains(sceneBuildIndex);
        }
    }
}
