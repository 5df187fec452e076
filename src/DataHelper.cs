/*
 * Wraps PlayerPrefs so every value, whatever its type, is stored as a string, and reads bundled
 * text files from Resources under File/.
 */
using UnityEngine;

public class DataHelper
{
    public static string ReadFile(string fileName)
    {
        return Resources.Load<TextAsset>("File/"+fileName).text;
    }
    public static void Save(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
    public static void Save(string key, int value)
    {
        PlayerPrefs.SetString(key, value.ToString());
    }
    public static void Save(string key, float value)
    {
        PlayerPrefs.SetString(key, value.ToString());
    }

    public static string LoadString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static int LoadInt(string key, int defaultValue = 0)
    {
        // The default is turned into a string too, so a missing key parses back to the default; a
        // stored value that isn't an integer makes int.Parse throw.
        string valueStr = PlayerPrefs.GetString(key, defaultValue.ToString());
        return int.Parse(valueStr);
    }

    public static float LoadFloat(string key, float defaultValue = 0)
    {
        string valueStr = PlayerPrefs.GetString(key, defaultValue.ToString());
        return float.Parse(valueStr);
    }
}
