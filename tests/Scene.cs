using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Loads the example's scene as the program loads it, with saves in a folder of the tests' own.</summary>
static class Scene {
    public static void Load (PlayerData saved = null) {
        Host.Reset ();
        Application.persistentDataPath = Path.Combine (Path.GetTempPath (), "game-tests-saves");
        if (Directory.Exists (Application.persistentDataPath)) Directory.Delete (Application.persistentDataPath, true);
        if (saved != null) ES2.Save (saved, "PlayerData");
        Host.RegisterScene (0, Example.BuildScene);
        SceneManager.LoadScene (0);
        Host.Frames (1);
    }
    /// <summary>Loads the scene, starts a run and runs a frame; returns the run's ball.</summary>
    public static GameObject StartRun (PlayerData saved = null) {
        Load (saved);
        GameManager.instance.OnGameStart ();
        Host.Frames (1);
        return GameManager.instance.ballsList[0].gameObject;
    }
    public static string Text (string name) => Host.Find (name).GetComponent<TextMeshProUGUI> ().text;
    public static void Seconds (float seconds) => Host.Frames ((int) System.Math.Round (seconds / Time.deltaTime));
    /// <summary>A private field's value, as the inspector shows it.</summary>
    public static T Field<T> (object target, string name) =>
        (T) target.GetType ().GetField (name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue (target);
}
