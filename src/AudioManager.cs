using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Main class that performs audio operations.
/// </summary>
public class AudioManager : MonoBehaviour
{
    //===========================================
    //				Variables
    //==========================================='

    /// <summary>
    /// SoundDictionary where all audio samples get stored as soon as application launches. 
    /// </summary>
    private Dictionary<string, AudioClip> _soundDictionary;

    /// <summary>
    /// Array of AudioSource(s) that is going to be used to play audio samples.
    /// Audio Types are defined by most often being played pieces of audio.
    /// </summary>
    private AudioSource[] audioSources;

    private AudioSource bgAudioSource;
    private AudioSource audioSourceEffect;
    private AudioSource audioSourceEffect2;

    //===========================================
    //			    Functions
    //===========================================
    /// <summary>
    /// Private constructor for AudioManager class.
    /// </summary>
    private AudioManager()
    {
    }


    /// <summary>
    /// Needs at least three AudioSource components on this GameObject. Index 0 is the looping
    /// background source and indices 1 and 2 play effects. With fewer than three, this throws
    /// IndexOutOfRangeException.
    /// </summary>
    private void Awake()
    {
        _soundDictionary = new Dictionary<string, AudioClip>();
        AudioClip[] clips = Resources.LoadAll<AudioClip>("audio");

        audioSources = GetComponents<AudioSource>();
        bgAudioSource = audioSources[0];
        bgAudioSource.loop = true;
        audioSourceEffect = audioSources[1];
        audioSourceEffect2 = audioSources[2];


        foreach (AudioClip clip in clips)
        {
            // Dictionary.Add throws ArgumentException if two clips under Resources/audio share a
            // name.
            _soundDictionary.Add(clip.name, clip);
        }
    }

    /// <summary>
    /// Internal function that processes playing background music.
    /// </summary>
    /// <param name="audioName">Name of the audio. It is same as the audio clip's name.</param>
    /// <returns></returns>
    IEnumerator internalPlayBGAudio(string audioName)
    {
        if (bgAudioSource.clip != null)
        {
            // Fades the current track to silence over 1.5 seconds and waits the same time before
            // swapping, so the new clip never starts mid-fade.
            bgAudioSource.DOFade(0, 1.5f);
            yield return new WaitForSeconds(1.5f);
        }
        if (_soundDictionary.ContainsKey(audioName))
        {
            bgAudioSource.clip = _soundDictionary[audioName];
            bgAudioSource.Play();
            // Fades up to full volume from whatever volume the source has at this point.
            bgAudioSource.DOFade(1, 1.5f);
        }

    }
    /// <summary>
    /// Plays BG Music immediately, without fading.
    /// </summary>
    /// <param name="audioName">Name of the audio. It is same as the audio clip's name.</param>
    public void PlayBGaudioQuick(string audioName)
    {
        if (_soundDictionary.ContainsKey(audioName))
        {
            bgAudioSource.clip = _soundDictionary[audioName];
            bgAudioSource.Play();

        }
    }
    public void PlayBGaudio(string audioName)
    {

        // Unlike the other play methods, this indexer throws KeyNotFoundException for an unknown
        // name. If the clip is already assigned, the track is not restarted.
        if (_soundDictionary[audioName] != bgAudioSource.clip)
        {
            StartCoroutine(internalPlayBGAudio(audioName));
        }
    }

    public void StopBGAudio()
    {
        bgAudioSource.Stop();

    }
    public void ResumeBGAudio()
    {
        if (!bgAudioSource.isPlaying)
        {
            bgAudioSource.Play();
        }
    }

    public void PlayAudioEffect(string audioEffectName)
    {
        if (_soundDictionary.ContainsKey(audioEffectName))
        {
            // The first effect source is preferred. When it is busy, the second source is used,
            // and anything already playing on it is cut off.
            if (!audioSourceEffect.isPlaying)
            {
                audioSourceEffect.clip = _soundDictionary[audioEffectName];
                audioSourceEffect.Play();
            }
            else
                PlayAudioEffect2(audioEffectName);


        }
    }

    public void PlayAudioEffect2(string audioEffectName)
    {
        if (_soundDictionary.ContainsKey(audioEffectName))
        {
            audioSourceEffect2.clip = _soundDictionary[audioEffectName];
            audioSourceEffect2.Play();
        }
    }


    void OnApplicationQuit()
    {
        DBHandler.closeDB();
    }
}
