// Stand-in for SecurePlayerPrefs (encrypted PlayerPrefs plug-in): the values are handed on to PlayerPrefs.
using UnityEngine;

public static class SecurePlayerPrefs
{
    public static int GetInt(string key, int defaultValue) => PlayerPrefs.GetInt(key, defaultValue);
    public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);
}
