/*
 * Wraps Unity PlayerPrefs so that stored keys, and string values, are UTF-8 encoded, encrypted
 * with the simple cipher and then Base64 encoded. Int and float values are stored as they are,
 * under the encoded key. Callers use plain keys and values, and Encode and Decode translate them
 * at each call.
 */
using UnityEngine;


public static class BRIRERELPlayerPrefs
{
    /// <summary>
    /// Save key Value pair to player config 
    /// </summary>
    /// <param name="key"> name </param>
    /// <param name="value"></param>
    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(Encode(key), value);
    }

    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(Encode(key), defaultValue);
    }

    public static int GetInt(string key)
    {
        // Without a default, PlayerPrefs returns 0 for an absent key.
        return PlayerPrefs.GetInt(Encode(key));
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(Encode(key), value);
    }

    public static float GetFloat(string key, float defaultValue)
    {
        return PlayerPrefs.GetFloat(Encode(key), defaultValue);
    }

    public static float GetFloat(string key)
    {
        return PlayerPrefs.GetFloat(Encode(key));
    }

    public static void SetString(string key, string value)
    {
        var newKey = Encode(key);
        var newValue = Encode(value);
        PlayerPrefs.SetString(newKey, newValue); 
    }

    public static string GetString(string key, string defaultValue)
    {
        var newKey = Encode(key);
        // The default is encoded so that, for a missing key, the Decode round trip returns it
        // unchanged.
        var newValue = Encode(defaultValue);
        var getValue = PlayerPrefs.GetString(newKey, newValue);
        return Decode(getValue);
    }

    public static string GetString(string key)
    {
        var newKey = Encode(key);
        return Decode(PlayerPrefs.GetString(newKey));
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(Encode(key));
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(Encode(key));
    }

    public static void DeleteAll()
    {
        // Clears every PlayerPrefs entry, including entries not written through this class.
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Writes all modified preferences to disk
    /// </summary>
    public static void Save()
    {
        PlayerPrefs.Save();
    }


    private static string Encode(string value)
    {
        // Null and empty strings pass through unchanged, so an empty key or value is stored as it
        // is.
        if(string.IsNullOrEmpty(value))
        {
            return value;
        }
        byte[] encrypt = BRIRERELCommonAlgorithm.SimpleEncrypt(System.Text.Encoding.UTF8.GetBytes(value));
        return BRIRERELCommonAlgorithm.Base64Encode(encrypt);
    }

    private static string Decode(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }
        byte[] pDecodeData = BRIRERELCommonAlgorithm.Base64Decode(value);
        // Returns null when Base64Decode yields null instead of a byte array.
        if (pDecodeData != null)
        {
            byte[] pData = BRIRERELCommonAlgorithm.SimpleDecrypt(pDecodeData);
            return System.Text.Encoding.UTF8.GetString(pData);
        }
        return null;
    }
}
