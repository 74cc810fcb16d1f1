// Stand-in for the localisation plug-in: reads KEY=text lines from Resources "Languages/<code>"; unknown keys show as the key.
using System.Collections.Generic;
using UnityEngine;

public enum LanguageCode { EN, DE, ES, FR, IT, PL, PT, RU }

public static class Language
{
    static LanguageCode current = LanguageCode.EN;
    static readonly Dictionary<LanguageCode, Dictionary<string, string>> cache = new Dictionary<LanguageCode, Dictionary<string, string>>();

    static Language() { UnityEngine.Hosting.Player.Resetting += () => { current = LanguageCode.EN; cache.Clear(); }; }

    public static string Get(string key)
    {
        if (key == null) return null;
        return Strings(current).TryGetValue(key, out string text) ? text : key;
    }

    public static void SwitchLanguage(LanguageCode code) { current = code; }

    public static LanguageCode CurrentLanguage() => current;

    static Dictionary<string, string> Strings(LanguageCode code)
    {
        if (cache.TryGetValue(code, out var strings)) return strings;
        strings = new Dictionary<string, string>();
        TextAsset asset = Resources.Load<TextAsset>("Languages/" + code);
        if (asset != null && asset.text != null)
        {
            foreach (string raw in asset.text.TrimStart('\uFEFF').Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith('#')) continue;
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                strings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
            }
        }
        cache[code] = strings;
        return strings;
    }
}
