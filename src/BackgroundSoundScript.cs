/*
 * Plays a randomly chosen built-in background sound through the main camera's AudioSource once a
 * GameController exists on the "Game" object. Start finds or adds that AudioSource. After that,
 * Update checks each frame whether a new clip may start, and if so hands a clip number to the
 * PlayClip coroutine. PlayClip loads the clip and passes it to Play, which sets a random volume
 * and starts playback. The loadingSound flag is set in Update and cleared in Play or on an
 * exception, so no second load starts while one is pending.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Attach this script to camera.
/// </summary>
public class BackgroundSoundScript : MonoBehaviour
{
    private const int numClips = 5;

    public BackgroundSoundTypes backgroundSoundType;

    protected AudioSource audioSource;

    protected GameObject game;

    private bool soundEnabled;

    private bool loadingSound;

    private bool downloadError;

    private DateTime lastStartPlayDateTime = DateTime.MinValue;

    // Use this for initialization
    void Start()
    {
        // May be null, in which case Update never starts any sound.
        game = GameObject.Find("Game");

        // Reuses an AudioSource already on the main camera, and only adds one when none exists.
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
    }

    // Update is called once per frame
    void Update()
    {
        // No sound is started during the first five seconds after the level loads.
        if (Time.timeSinceLevelLoad < 5)
            return;

        if (downloadError)
            return;

        if (game != null)
        {
            // Once a GameController has been seen, soundEnabled latches true, so later frames skip
            // the GetComponent lookup.
            if (soundEnabled || game.GetComponent<GameController>() != null)
            {
                soundEnabled = true;
                // A new clip starts only when nothing is loading or playing and at least ten
                // seconds have passed since the last start.
                if (audioSource != null && !loadingSound && !audioSource.isPlaying && lastStartPlayDateTime.AddSeconds(10) < DateTime.Now)
                {
                    // Maps the random value to 1..numClips; for example 0.6 × 4 = 2.4, which
                    // rounds to 2, giving clip 3. Clip 1 needs a value below 0.125, and clip 5 a
                    // value of at least 0.875.
                    int clipNumber = 1 + Mathf.RoundToInt(UnityEngine.Random.value * (numClips - 1));
                    loadingSound = true;
                    lastStartPlayDateTime = DateTime.Now;
                    StartCoroutine(PlayClip(clipNumber));
                }
            }
        }
    }

    protected IEnumerator PlayClip(int clipNumber)
    {
        // Waits one frame before loading, so the Resources.Load call is not in the same Update
        // that started the coroutine.
        yield return null;
        try
        {
            AudioClip sound = Resources.Load(Paths.BuiltInSoundPath(backgroundSoundType, clipNumber)) as AudioClip;
            if (sound != null)
            {
                Play(sound);
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
            loadingSound = false;
        }
        yield return null;
    }

    private void Play(AudioClip clip)
    {
        try
        {
            loadingSound = false;
            audioSource.clip = clip;
            // The volume is 25–50% of MasterSoundVolume; with the default 0.5 it falls between
            // 0.125 and 0.25.
            audioSource.volume = (0.25f + 0.25f * UnityEngine.Random.value) * Settings.AppSettings.MasterSoundVolume;
            audioSource.Play();
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex);
        }
    }
}
