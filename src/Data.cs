/*
 * Reads and writes whole byte files in the parent folder of Application.persistentDataPath, and
 * loads bundled TextAsset resources as bytes. FileExist, Write and Read all build their paths
 * through GetDataPath, so they share one folder.
 */
using System;
using System.IO;
using UnityEngine;

public class Data
{
    public static bool FileExist(string filename)
    {
        return File.Exists(GetDataPath(filename));
    }

    public static string GetDataPath(string filename)
    {
        string path = Application.persistentDataPath;
        // Cuts off the last '/' segment; for example, "/a/b/c" becomes "/a/b".
        path = path.Substring(0, path.LastIndexOf('/'));

        return Path.Combine(path, filename);
    }

    public static void Write(byte[] data, string filename)
    {
        string path = GetDataPath(filename);

        // FileMode.Create replaces any existing file.
        FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write);
        file.Write(data, 0, data.Length);
        file.Close();
    }

    public static byte[] ReadAsset(string filename)
    {
        TextAsset res = (TextAsset)Resources.Load(filename, typeof(TextAsset));
        return res.bytes;
    }

    public static byte[] Read(string filename)
    {
        string path = GetDataPath(filename);

        if (File.Exists(path))
        {
            FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read);
            byte[] data = new byte[file.Length];
            file.Read(data, 0, (int)file.Length);
            file.Close();
            return data;
        }

        // Returns null when the file is absent, so callers must check for it.
        return null;
    }
}
