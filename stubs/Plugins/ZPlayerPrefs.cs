// Stand-in for the ZPlayerPrefs encrypted-prefs plug-in: keys and values are AES-encrypted (Base64) in UnityEngine.PlayerPrefs.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ZPlayerPrefs
{
    const string Passphrase = "ZPlayerPrefs stand-in passphrase";
    static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes(Passphrase));
    static readonly byte[] IV = SHA256.HashData(Encoding.UTF8.GetBytes("IV:" + Passphrase)).AsSpan(0, 16).ToArray();

    public static bool HasKey(string key) => PlayerPrefs.HasKey(Encrypt(key));

    public static void SetString(string key, string value) { PlayerPrefs.SetString(Encrypt(key), Encrypt(value ?? "")); }

    public static string GetString(string key, string defaultValue = "")
    {
        string k = Encrypt(key);
        if (!PlayerPrefs.HasKey(k)) return defaultValue;
        return Decrypt(PlayerPrefs.GetString(k)) ?? defaultValue;
    }

    public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }

    public static int GetInt(string key, int defaultValue = 0)
    {
        string text = GetString(key, null);
        return text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
    }

    static string Encrypt(string plain)
    {
        using Aes aes = Aes.Create();
        aes.Key = Key;
        return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plain ?? ""), IV));
    }

    static string Decrypt(string cipher)
    {
        try
        {
            using Aes aes = Aes.Create();
            aes.Key = Key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipher), IV));
        }
        catch (Exception) { return null; }
    }
}
