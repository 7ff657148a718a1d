/*
 * Loops random music tracks through the main camera's AudioSource. Start finds or adds the
 * AudioSource and reads the track-name list from the built-in Music folder. Update then picks and
 * plays a random track from that list whenever playback has been silent for more than ten seconds.
 * It does nothing during the first seven seconds of the level, or when the list is null or empty.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attach this script to camera.
/// </summary>
public class BreedingMusicScript : MonoBehaviour
{
    /// <summary>
    /// List of audio clip names from content.
    /// </summary>
    private List<string> audioClipNames;
    
    protected AudioSource audioSource;
    
    private DateTime lastPlayDateTime = DateTime.MinValue;
    
    // Use this for initialization
    void Start()
    {
        audioSource = Camera.main.gameObject.GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = Camera.main.gameObject.AddComponent<AudioSource>();
        }
        
        if (audioSource == null)
            Debug.Log("Audio source for background sound is null");
        else
        {
            audioSource.bypassEffects = true;
            audioSource.bypassListenerEffects = true;
            audioSource.bypassReverbZones = true;
        }

		// The list file under Music supplies the file names; each name is appended to the same
		// Music folder path when loading.
		string listPath = Paths.BuiltInTerrainSoundsPath + "/Music/List";
		audioClipNames = BuiltInSpritePackages.ReadListAtPath(listPath);
    }
    
    // Update is called once per frame
    void Update()
    {
		if (Time.timeSinceLevelLoad < 7)
			return;

        if (audioClipNames == null)
            return;

        if (audioClipNames.Count == 0)
            return;

        if (audioSource != null)
        {
            // Refreshing the timestamp on every playing frame makes the ten-second gap count from
            // when the last track stopped, not from when it started.
            if (audioSource.isPlaying)
                lastPlayDateTime = DateTime.Now;

            if (!audioSource.isPlaying && lastPlayDateTime.AddSeconds(10) < DateTime.Now)
            {
                lastPlayDateTime = DateTime.Now;
                try
                {
                    // Subtracting 0.1 and clamping keeps the index in range; for example, with 3
                    // names and value 0.5, floor(1.5 − 0.1) = 1. When value is 1.0, floor(2.9) =
                    // 2, the last index.
                    int randomIndex = Mathf.Clamp(Mathf.FloorToInt(UnityEngine.Random.value * audioClipNames.Count - 0.1f), 0, audioClipNames.Count - 1);
                    // The explicit cast throws if the loaded asset is not an AudioClip; the catch
                    // below logs that exception.
                    AudioClip sound = (AudioClip)Resources.Load(
                        Paths.BuiltInTerrainSoundsPath + "/Music/" + audioClipNames[randomIndex]);
                    
                    audioSource.clip = sound;
                    audioSource.volume = 0.25f  * Settings.AppSettings.MusicSoundVolume;
                    audioSource.Play();
                }
                catch (Exception ex)
                {
                    Debug.Log(ex);
                }
            }
        }
    }
}
