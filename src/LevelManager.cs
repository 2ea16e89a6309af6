using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the level being played from its prefab and counts the blocks broken in it.
/// </summary>
public class LevelManager : MonoBehaviour {
    public static LevelManager instance;
    [SerializeField] List<GameObject> levels;
    public Level currentLevel;
    public int blocksDestroyed;

    private void Awake () {
        if (!instance) {
            instance = this;
        }
    }

    /// <summary>
    /// Past the last prefab the list is used again from the start, so every level number has a level.
    /// </summary>
    public void Createlevel (int levelNum) {
        if (currentLevel != null && currentLevel.levelGo) {
            Destroy (currentLevel.levelGo);
        }
        blocksDestroyed = 0;
        GameObject prefab = levels[(levelNum - 1) % levels.Count];
        GameObject levelGo = Instantiate (prefab, transform);
        currentLevel = new Level (levelNum, levelGo, prefab.GetComponent<LevelScript> ().level.blocksNeeded);
    }

    public void BlockDestroyed () {
        blocksDestroyed++;
    }
}
