/*
 * Stores and loads objects as BinaryFormatter files under Application.persistentDataPath, caching
 * each file's full path by name. Load returns the default value when the file is absent, and Save
 * overwrites any existing file.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

public static class Saver
{
    private static Dictionary<string, string> cachedPath;
    private static BinaryFormatter bFormater;

    static Saver()
    {
        cachedPath = new Dictionary<string, string>();
        bFormater = new BinaryFormatter();
    }

    public static T Load<T>(string fileName)
    {
        string filePath = GetFilePath(fileName);

        if (File.Exists(filePath)) //Get data
        {
            using (var file = File.OpenRead(filePath))
            {
                return (T)bFormater.Deserialize(file);
            }
        }

        // A missing file yields null or zero, and callers must handle that.
        return default(T);
    }

    public static void Save<T>(string fileName, T data)
    {
        using (var file = File.Create(GetFilePath(fileName)))
        {
            bFormater.Serialize(file, data);
        }
    }

    private static string GetFilePath(string fileName)
    {
        string fullPath;
        // An absent key leaves fullPath null, which triggers building the path.
        cachedPath.TryGetValue(fileName, out fullPath);

        if(fullPath == null)
        {
            // The name is appended with no separator, so it must carry its own, e.g. "/data.bin".
            fullPath = Application.persistentDataPath + fileName;
            cachedPath.Add(fileName, fullPath);
        }

        return fullPath;
    }
}
