// Stand-in for UnityEngine.AudioClip, AudioSource and UnityEngine.Audio.AudioMixerGroup (Unity engine): hold what the code sets; nothing is heard.
using System;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [NonSerialized] internal float m_Length;
        AudioClip() { }
        public float length { get { return m_Length; } }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] Audio.AudioMixerGroup m_Output;
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] float m_Time;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public float time { set { m_Time = value; } }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get { return m_Output; } set { m_Output = value; } }

        void OnEnable() { if (m_PlayOnAwake && m_Clip != null) Play(); }
        void OnDisable() { m_Playing = false; }

        public void Play() { m_Playing = m_Clip != null; m_Paused = false; m_Time = 0f; }
        public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void UnPause() { m_Paused = false; }
        /// <summary>
        /// Both PlayOneShot overloads have empty bodies in this stub, so a null clip passes
        /// silently, whereas Unity logs an error for it.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
