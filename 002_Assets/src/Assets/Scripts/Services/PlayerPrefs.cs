/*
 * Wraps UnityEngine.PlayerPrefs and adds booleans, stored as the ints 1 and 0, and DateTimes,
 * stored as the string of their ToBinary value. Code in this namespace that calls PlayerPrefs
 * reaches this class rather than Unity's.
 */
using System;
using System.Globalization;

namespace Assets.Scripts.Services
{
    public static class PlayerPrefs
    {
        public static bool HasKey(string key)
        {
            return UnityEngine.PlayerPrefs.HasKey(key);
        }

        public static void DeleteKey(string key)
        {
            UnityEngine.PlayerPrefs.DeleteKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return UnityEngine.PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            UnityEngine.PlayerPrefs.SetInt(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            UnityEngine.PlayerPrefs.SetFloat(key, value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            // Checks HasKey first, so a missing key yields the caller's default.
            return UnityEngine.PlayerPrefs.HasKey(key) ? UnityEngine.PlayerPrefs.GetString(key) : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            // Null is stored as an empty string, so a later GetString returns "" rather than the
            // default.
            UnityEngine.PlayerPrefs.SetString(key, value ?? string.Empty);
        }

        public static bool GetBoolean(string key, bool defaultValue = false)
        {
            // Any nonzero int reads as true, including one stored by SetInt.
            return UnityEngine.PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBoolean(string key, bool value)
        {
            UnityEngine.PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        public static DateTime GetDateTime(string key, DateTime defaultValue)
        {
            long binary;
            // Falls back to the default both when the key is missing and when its string does not
            // parse as a long.
            return UnityEngine.PlayerPrefs.HasKey(key) &&
                   long.TryParse(UnityEngine.PlayerPrefs.GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out binary)
                ? DateTime.FromBinary(binary)
                : defaultValue;
        }

        public static void SetDateTime(string key, DateTime value)
        {
            // Invariant culture keeps the string parseable by GetDateTime whatever the device
            // locale.
            UnityEngine.PlayerPrefs.SetString(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
        }
    }
}
