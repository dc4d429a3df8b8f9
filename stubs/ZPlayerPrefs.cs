// Replacement for ZPlayerPrefs (encrypted PlayerPrefs; not served by any registry here): the members
// src/ calls, stored through PlayerPrefs.
using UnityEngine;

public static class ZPlayerPrefs
{
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }
}
