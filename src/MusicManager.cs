/*
 * Plays background music on this object's AudioSource. The wanted level is kept in _volume,
 * separate from the mute state, so unmuting restores it. Clips are found by name in the musics
 * array. Fades and pitch changes are DOTween tweens tagged with this component, so each Play first
 * kills any running fade. When music is disabled (read at Init, updated by the music-status
 * event), Play and Stop only change the clip and volume without starting or stopping audio.
 */
using UnityEngine;
using GameLogic;
using DG.Tweening;

public class MusicManager : MonoBehaviour
{
    private AudioSource source;

    private float defaultVolume;
    private bool isMuted;

    private static MusicManager _instance;
    public static MusicManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public MusicItem[] musics;

    [System.NonSerialized]
    public float _volume;

    bool isEnabled = true;

    void Awake()
    {
        // Later instances neither take the slot nor destroy themselves, so only the first one is
        // initialised and reachable through Instance.
        if (_instance == null)
        {
            _instance = this;

            Init();
        }
    }

    void Init()
    {
        source = GetComponent<AudioSource>();
        defaultVolume = source.volume;
        
        isEnabled = GameDataMgr.Instance.isMusicEnabled;
    }

    public void Play(string name, float volume = -1, float fadeInDuration = 0f, bool loop = true)
    {
        AudioClip clip = GetMusic(name);
        Play(clip, volume, fadeInDuration, loop);
    }

    public void Play(AudioClip clip, float volume = -1, float fadeInDuration = 0f, bool loop = true)
    {
        DOTween.Kill(this);
        // Requesting the clip already assigned only adjusts the volume and never restarts
        // playback. A volume of -1 means the AudioSource's starting volume.
        if (source.clip == clip)
        {
            SetVolume(volume != -1 ? volume : defaultVolume);
            return;
        }

        source.clip = clip;
        source.loop = loop;

        float newVolume = volume != -1 ? volume : defaultVolume;

        // While disabled, the clip is stored anyway so that OnMusicStatusChanged can start it once
        // music is turned back on.
        if (!isEnabled)
        {
            SetVolume(newVolume);
            return;
        }

        if (fadeInDuration == 0f)
        {
            SetVolume(newVolume);
            source.Play();
        }
        else
        {
            // The fade starts from zero, and each tween step goes through SetVolume, so a muted
            // source stays silent while _volume keeps rising.
            SetVolume(0f);
            source.Play();
            DOTween.To(() => _volume, (t) =>
                {
                    _volume = t;
                    UpdateVolume();
                }, newVolume, fadeInDuration).SetId(this);
        }
    }
    
    public void Stop(float fadeOutDuration = 0f)
    {
        if (source.clip != null)
        {
            if (!isEnabled)
            {
                source.clip = null;
            }
            else if (fadeOutDuration == 0f)
            {
                source.Stop();
                source.clip = null;
            }
            else
            {
                // The clip is cleared only in OnFadeOutDidFinish. A Play during the fade kills
                // this tween with DOTween.Kill(this), which does not complete it, so that callback
                // does not run.
                DOTween.To(() => _volume, (t) =>
                    {
                        _volume = t;
                        UpdateVolume();
                    }, 0f, fadeOutDuration).SetId(this).OnComplete(OnFadeOutDidFinish).Play();
            }
        }

    }

    void UpdateVolume()
    {
        SetVolume(_volume);
    }

    void SetVolume(float volume)
    {
        _volume = volume;

        // While muted, only _volume changes, and UnMute applies it later.
        if (!isMuted)
            source.volume = volume;
    }

    public void Mute()
    {
        if (!isMuted)
        {
            isMuted = true;
            source.volume = 0f;
        }
    }

    public void UnMute()
    {
        if (isMuted)
        {
            isMuted = false;
            source.volume = _volume;
        }
    }

    void OnFadeOutDidFinish()
    {
        source.Stop();
        source.clip = null;
    }

    AudioClip GetMusic(string name)
    {
        // Returns the first entry with a matching name, or null if none matches.
        foreach (MusicItem item in musics)
        {
            if (item.name == name)
            {
                return item.sound;
            }
        }
        return null;
    }

    public void SetPitch(float value, float fadeDuration = 0f)
    {
        if (fadeDuration == 0f)
        {
            source.pitch = value;
        }
        else
        {
            source.DOPitch(value, fadeDuration).SetId(this).Play();
        }
    }

    void OnMusicStatusChanged(bool enabled)
    {
        if (enabled && source.clip != null)
        {
            source.Play();
        }
        else if (!enabled && source.clip != null)
        {
            source.Stop();
        }
        // Stopping keeps the clip assigned, so turning music back on calls Play on the same track.
        this.isEnabled = enabled;
    }

    #region Event Registration/Removing
    void OnEnable()
    {
        EventManager.OnMusicStatusChanged += OnMusicStatusChanged;
    }

    void OnDisable()
    {
        UnregisterEvents();
    }

    void OnDestroy()
    {
        UnregisterEvents();
    }

    void UnregisterEvents()
    {
        EventManager.OnMusicStatusChanged -= OnMusicStatusChanged;
    }
    #endregion

    [System.Serializable]
    public struct MusicItem
    {
        public string name;
        public AudioClip sound;
    }
}
