using UnityEngine;

/// <summary>
/// Sits at the root of each level prefab and holds the level's number and the blocks it needs.
/// </summary>
public class LevelScript : MonoBehaviour {
    public Level level;
}
