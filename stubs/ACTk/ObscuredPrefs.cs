// Stands in for Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs) and names the
// toolkit's Common namespace, which src/ only imports.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>PlayerPrefs with values stored encoded: UTF-8 bytes XOR-ed with a key derived from the pref name, then Base64.</summary>
    public static class ObscuredPrefs
    {
        public static void SetInt(string key, int value) => SetEncoded(key, value.ToString());
        public static int GetInt(string key, int defaultValue = 0)
        {
            string s = GetDecoded(key);
            return s != null && int.TryParse(s, out int v) ? v : defaultValue;
        }

        public static void SetBool(string key, bool value) => SetEncoded(key, value ? "1" : "0");
        public static bool GetBool(string key, bool defaultValue = false)
        {
            string s = GetDecoded(key);
            return s == null ? defaultValue : s == "1";
        }

        public static void SetString(string key, string value) => SetEncoded(key, value ?? string.Empty);
        public static string GetString(string key, string defaultValue = "") => GetDecoded(key) ?? defaultValue;

        static void SetEncoded(string key, string value)
        {
            PlayerPrefs.SetString(key, Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(value), key)));
        }

        static string GetDecoded(string key)
        {
            if (!PlayerPrefs.HasKey(key)) return null;
            try { return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(PlayerPrefs.GetString(key)), key)); }
            catch (FormatException) { return null; }
        }

        static byte[] Xor(byte[] data, string key)
        {
            byte[] k = Encoding.UTF8.GetBytes(key + "ObscuredPrefs");
            for (int i = 0; i < data.Length; i++) data[i] ^= k[i % k.Length];
            return data;
        }
    }
}

namespace CodeStage.AntiCheat.Common
{
    /// <summary>Placeholder: src/ only names this namespace.</summary>
    internal static class NamespacePlaceholder { }
}
