// Stand-in for Easy Save 2 (ES2), outside code: a small working replacement that really saves, one
// JSON file a key (fields included) under Application.persistentDataPath.
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class ES2 {
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
    static string PathOf (string key) => Path.Combine (Application.persistentDataPath, key + ".json");

    public static bool Exists (string key) => File.Exists (PathOf (key));
    public static T Load<T> (string key) => JsonSerializer.Deserialize<T> (File.ReadAllText (PathOf (key)), options);
    public static void Save<T> (T data, string key) {
        Directory.CreateDirectory (Application.persistentDataPath);
        File.WriteAllText (PathOf (key), JsonSerializer.Serialize (data, options));
    }
    public static void Delete (string key) => File.Delete (PathOf (key));
}
