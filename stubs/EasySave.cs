// Stand-in for the save library Easy Save 2 and the file layer over it (ES2InvalidDataException, MGFile): JSON files under Application.persistentDataPath; the cloud is the local folder <persistentDataPath>/cloud/.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ES2InvalidDataException : Exception {
    public ES2InvalidDataException() : base("Easy Save 2 Error: The file provided does not contain data that is readable by Easy Save.") {
    }
}

public static class MGFile {
    // One file holds one value, so the "?tag=..." part of a key is dropped.
    static string FilePath(string key, string folder = "") {
        int q = key.IndexOf('?');
        return Path.Combine(Application.persistentDataPath, folder, q < 0 ? key : key.Substring(0, q));
    }

    static void Write(object obj, string path) {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonConvert.SerializeObject(obj, UnitySerializer.Settings()));
    }

    static T Read<T>(string path) {
        try {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), UnitySerializer.Settings());
        } catch (JsonException) {
            throw new ES2InvalidDataException();
        }
    }

    // An existing file that is not JSON is not overwritten (Profiles.SaveProfile expects the exception).
    public static void EasySave<T>(T obj, string key, bool flag) {
        string path = FilePath(key);
        if (File.Exists(path)) {
            try {
                JToken.Parse(File.ReadAllText(path));
            } catch (JsonException) {
                throw new ES2InvalidDataException();
            }
        }
        Write(obj, path);
    }

    public static T EasyLoad<T>(string key, bool flag) {
        return Read<T>(FilePath(key));
    }

    public static void EasyCopy(string from, string to) {
        string dest = FilePath(to);
        Directory.CreateDirectory(Path.GetDirectoryName(dest));
        File.Copy(FilePath(from), dest, true);
    }

    public static void EasyDelete(string path) {
        string full = FilePath(path);
        if (Directory.Exists(full)) {
            Directory.Delete(full, true);
        } else if (File.Exists(full)) {
            File.Delete(full);
        }
    }

    public static void EasySaveCloud<T>(T obj, string key) {
        Write(obj, FilePath(key, "cloud"));
    }

    public static T EasyLoadCloud<T>(string key) {
        return Read<T>(FilePath(key, "cloud"));
    }
}
