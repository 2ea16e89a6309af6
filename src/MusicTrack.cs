using UnityEngine;

/// <summary>
/// A music track: its opening, played once, and the loop that follows it.
/// </summary>
[System.Serializable]
public class MusicTrack {
    public AudioSource openingTrack;
    public AudioSource loop;
}
