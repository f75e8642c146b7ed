/*
 * Plays one-shot sound effects on the AudioSource of its own game object. Clips are looked up by
 * name in an inspector list first and in the game logic's level resources second. Whether anything
 * plays follows a flag read from saved data in Awake and updated through the sound status event
 * while the component is enabled. All plays share that one source's pitch, so each play call sets
 * the pitch before the shot.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GameLogic;
using GameCore;

public class SoundManager : MonoBehaviour
{
    protected bool isEnabled = true;
    //-----------------Sound-----------//

    //SoundManager use to play sound
    [Serializable]
    public struct SoundItem
    {
        public string name;
        public AudioClip sound;
    }
    protected AudioSource source;
    private float defaultPitch = 1f;
    public List<SoundItem> sounds;
    /// <summary>
    /// Every Awake overwrites this, so Instance returns the most recently awakened manager.
    /// </summary>
    private static SoundManager _instance;
    public static SoundManager Instance
    {
        get
        {
            return _instance;
        }
    }
    void Awake()
    {
        _instance = this;
        source = GetComponent<AudioSource>();
        // The source's starting pitch is remembered so the default overloads can undo a custom
        // pitch.
        defaultPitch = source.pitch;
        isEnabled = GameDataMgr.Instance.isSoundEnabled;
    }

    //Play sound
    public void Play(string name, float volume = 1)
    {
        // While sound is off, the name lookup is skipped entirely.
        if(isEnabled)
            Play(GetSound(name), volume);
    }

    //Play sound
    public void Play(AudioClip audio, float volume = 1)
    {
        if (isEnabled && audio != null)
        {
            source.pitch = defaultPitch;
            source.PlayOneShot(audio, volume);
        }
    }

    //Play sound
    public void Play(AudioClip audio, float pitch, float volume)
    {
        if (isEnabled && audio != null)
        {
            // Pitch is set on the shared source before the shot; the other overloads restore the default.
            source.pitch = pitch;
            source.PlayOneShot(audio, volume);
        }
    }

    //Get sound by specified name
    public AudioClip GetSound(string name)
    {

        // The inspector list takes priority over resources, and when names repeat the first
        // matching entry is used.
        for (int i = 0; i < sounds.Count; i++)
        {
            var s = sounds[i];
            if (s.name == name)
            {
                return s.sound;
            }
        }

        // Returns null when no logic manager or level resources exist yet, and Play skips null clips.
        if (Singleton<GameLogicMgr>.HasInstance() && GameLogicMgr.Instance.res != null)
        {
            return GameLogicMgr.Instance.res.GetAudio(name);
        }

        return null;
    }

    private void OnSoundStatusChanged(bool enabled)
    {
        isEnabled = enabled;
    }

    #region Register Events
    private void OnEnable()
    {
        RegisterEvents();
    }
    /// <summary>
    /// Unsubscribing on both disable and destroy is harmless, because removing a handler that is
    /// not subscribed does nothing for a C# event.
    /// </summary>
    private void OnDisable()
    {
        UnregisterEvents();
    }

    private void OnDestroy()
    {
        UnregisterEvents();
    }
    
    protected virtual void RegisterEvents()
    {
        EventManager.OnSoundStatusChanged += OnSoundStatusChanged;
    }

    protected virtual void UnregisterEvents()
    {
        EventManager.OnSoundStatusChanged -= OnSoundStatusChanged;
    }
    #endregion
}
