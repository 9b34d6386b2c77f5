using UnityEngine;

//------------------------------------------------------------------------------
// The game's save of its progress: ints kept through PlayerPrefs,
// a missing key reads 0, Save() writes them.
//------------------------------------------------------------------------------
public static class PlayerSave
{
    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
