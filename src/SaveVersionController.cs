/*
 * Wraps EncryptedData storage with a companion integer key, written through SaveController, that
 * holds the format version. Loading needs that version key. A failed load deletes only the version
 * key, so the next lookup treats the record as absent.
 */
using System;
using UnityEngine;

public class SaveVersionController
{
    public const int currentVersion = 0;

    public static Type[] saveVersions = new Type[]
    {
        typeof(SaveVersion0)
    };

    public static string versionKey(string key)
    {
        // Example: key "player0" gives "player0_saveVersion".
        return key + "_saveVersion";
    }

    public static void SaveObject<T>(string key, T obj) where T : class
    {
        SaveController.SetInt(versionKey(key), currentVersion);

        EncryptedData.SaveObject(key, obj);
    }

    public static T LoadObject<T>(string key) where T : class
    {
        // Data saved without the version key, as GlobalStatus saves its own record, is not found
        // here.
        if (!SaveController.HasKey(versionKey(key)))
        {
            return null;
        }

        T obj = null;
        int version = SaveController.GetInt(versionKey(key));

        obj = EncryptedData.LoadObject<T>(key);
        if (obj == null)
        {
            //remove save data only if this type fail
            SaveController.DeleteKey(versionKey(key));
            Debug.Log("load fail");
        }

        return obj;
    }

    public static void DeleteKey(string key)
    {
        SaveController.DeleteKey(versionKey(key));
        EncryptedData.DeleteKey(key);
    }
}
