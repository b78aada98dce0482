using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Stores a [Serializable] object in PlayerPrefs under a key, as a base64 string of its binary form.
/// </summary>
public static class PlayerPrefsSerializer
{
    public static void Save(string key, object value)
    {
        using (var stream = new MemoryStream())
        {
            new BinaryFormatter().Serialize(stream, value);
            PlayerPrefs.SetString(key, Convert.ToBase64String(stream.ToArray()));
        }
    }

    public static object Load(string key)
    {
        using (var stream = new MemoryStream(Convert.FromBase64String(PlayerPrefs.GetString(key))))
            return new BinaryFormatter().Deserialize(stream);
    }
}
