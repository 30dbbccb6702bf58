// Small working replacement for PlayerPrefsX, the int-array helper kept in a game's own assets
// (not the original): an array is kept as comma-separated text under its own PlayerPrefs key,
// so PlayerPrefs.HasKey sees it.
using System;
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool SetIntArray(string key, int[] intArray)
    {
        PlayerPrefs.SetString(key, string.Join(",", intArray));
        return true;
    }

    public static int[] GetIntArray(string key) =>
        PlayerPrefs.GetString(key).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
}
