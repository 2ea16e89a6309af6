/*
 * Plays background music as an endless chain of randomly chosen tracks, each an opening clip,
 * repeated loop passes and a fade-out, and keeps the music and sound-effect switches in
 * PlayerPrefs and an audio mixer. A stored 0 means on, so a missing key counts as on; off sets the
 * mixer parameter to -80 and on sets it to 0. Every settings-panel animator receives the same
 * State bool, from ToggleSettings or SetSettings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
public class MusicManager : MonoBehaviour {
    public static MusicManager instance;
    [SerializeField] List<MusicTrack> tracks;
    [SerializeField] AudioMixer masterMixer;
    [SerializeField] public bool musicState, sfxState, settingsState;
    [SerializeField] List<GameObject> musicOn, musicOff, sfxOn, sfxOff;
    [SerializeField] List<Animator> settingsAnims;

    private void Awake () {
        if (!instance) {
            instance = this;
        }
    }
    void Start () {
        PlayRandomMusicTrack ();
        HandleMusicSetup ();
    }

    /// <summary>
    /// Reads both switches, shows the matching on/off objects, and writes the values back so both
    /// keys exist afterwards.
    /// </summary>
    void HandleMusicSetup () {
        musicState = PlayerPrefs.GetInt ("Music") == 0 ? true : false;
        sfxState = PlayerPrefs.GetInt ("Sfx") == 0 ? true : false;

        if (musicState) {
            foreach (GameObject item in musicOn) {
                item.SetActive (true);
            }
            foreach (GameObject item in musicOff) {
                item.SetActive (false);
            }
            PlayerPrefs.SetInt ("Music", 0);
            masterMixer.SetFloat ("Music", 0);
        } else {
            foreach (GameObject item in musicOn) {
                item.SetActive (false);
            }
            foreach (GameObject item in musicOff) {
                item.SetActive (true);
            }
            PlayerPrefs.SetInt ("Music", 1);
            masterMixer.SetFloat ("Music", -80);
        }

        if (sfxState) {
            foreach (GameObject item in sfxOn) {
                item.SetActive (true);
            }
            foreach (GameObject item in sfxOff) {
                item.SetActive (false);
            }
            PlayerPrefs.SetInt ("Sfx", 0);
            masterMixer.SetFloat ("Sfx", 0);
        } else {
            foreach (GameObject item in sfxOn) {
                item.SetActive (false);
            }
            foreach (GameObject item in sfxOff) {
                item.SetActive (true);
            }
            PlayerPrefs.SetInt ("Sfx", 1);
            masterMixer.SetFloat ("Sfx", -80);
        }
    }
    public void ToggleSettings () {
        settingsState = !settingsState;
        foreach (Animator item in settingsAnims) {
            item.SetBool ("State", settingsState);
        }
    }
    /// <summary>
    /// Forces the panel state instead of flipping it; OnGameStart uses this to close it.
    /// </summary>
    public void SetSettings (bool setBool) {
        settingsState = setBool;
        foreach (Animator item in settingsAnims) {
            item.SetBool ("State", settingsState);
        }
    }
    public void ToggleMusic () {
        musicState = !musicState;
        if (musicState) {
            foreach (GameObject item in musicOn) {
                item.SetActive (true);
            }
            foreach (GameObject item in musicOff) {
                item.SetActive (false);
            }
            PlayerPrefs.SetInt ("Music", 0);
            masterMixer.SetFloat ("Music", 0);
        } else {
            foreach (GameObject item in musicOn) {
                item.SetActive (false);
            }
            foreach (GameObject item in musicOff) {
                item.SetActive (true);
            }
            PlayerPrefs.SetInt ("Music", 1);
            masterMixer.SetFloat ("Music", -80);
        }

    }
    public void ToggleSfx () {
        sfxState = !sfxState;
        if (sfxState) {
            foreach (GameObject item in sfxOn) {
                item.SetActive (true);
            }
            foreach (GameObject item in sfxOff) {
                item.SetActive (false);
            }
            PlayerPrefs.SetInt ("Sfx", 0);
            masterMixer.SetFloat ("Sfx", 0);
        } else {
            foreach (GameObject item in sfxOn) {
                item.SetActive (false);
            }
            foreach (GameObject item in sfxOff) {
                item.SetActive (true);
            }
            PlayerPrefs.SetInt ("Sfx", 1);
            masterMixer.SetFloat ("Sfx", -80);
        }
    }
    public void PlayRandomMusicTrack () {
        StartCoroutine (PlayTrackRoutine ());

    }
    IEnumerator PlayTrackRoutine () {
        // Any index from 0 to tracks.Count - 1, so the same track can come up twice in a row.
        int trackNum = Random.Range (0, tracks.Count);
        tracks[trackNum].openingTrack.Play ();
        tracks[trackNum].openingTrack.mute = false;
        tracks[trackNum].loop.mute = false;
        Debug.Log ("Starting Opening : " + tracks[trackNum].openingTrack.clip.length);
        // The loop starts half a second before the opening ends, e.g. a 10 s opening at time scale
        // 1 waits 9.5 s.
        yield return new WaitForSeconds (tracks[trackNum].openingTrack.clip.length * Time.timeScale - .5f);
        tracks[trackNum].loop.Play ();
        tracks[trackNum].loop.volume = 1f;
        float fadeTime = 4f * Time.timeScale;
        Debug.Log ("Starting Loop : " + (tracks[trackNum].loop.clip.length - fadeTime));
        yield return new WaitForSeconds (tracks[trackNum].loop.clip.length * Time.timeScale - .5f);

        float rand = 0f;
        // The right side draws a new number 0–99 on each check and rand starts at 0, so at least
        // one extra pass always plays; after that a pass follows whenever the previous draw is not
        // above the new one.
        while (rand <= Random.Range (0, 100)) {
            rand = Random.Range (0, 100);
            tracks[trackNum].loop.Play ();
            tracks[trackNum].loop.volume = 1f;
            Debug.Log ("Starting Loop : " + (tracks[trackNum].loop.clip.length - fadeTime));
            // Repeated passes wait fadeTime, 4 s at time scale 1, short of the clip's end, so the
            // fade below begins while the last pass is still playing.
            yield return new WaitForSeconds (tracks[trackNum].loop.clip.length * Time.timeScale - fadeTime);
        }
        //fade out
        float t = 0;
        float startVol = tracks[trackNum].loop.volume;
        // Lerps the volume from its current value to 0 over fadeTime using frame time, then mutes
        // both sources and chains into a new random track.
        while (t <= fadeTime) {
            t += Time.deltaTime;
            tracks[trackNum].loop.volume = Mathf.Lerp (startVol, 0, t / fadeTime);
            yield return null;
        }
        tracks[trackNum].openingTrack.mute = true;
        tracks[trackNum].loop.mute = true;
        PlayRandomMusicTrack ();
    }
}
