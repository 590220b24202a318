// Stand-in for UnityEngine.AudioClip, AudioSource, AudioListener and AudioDataLoadState: playback state only, nothing
// is heard; a playing source stops by itself once its clip's length (scaled by pitch) has passed, unless it loops.
namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Unloaded = 0,
        Loading = 1,
        Loaded = 2,
        Failed = 3
    }

    public sealed class AudioClip : Object
    {
        AudioDataLoadState m_LoadState = AudioDataLoadState.Loaded;

        /// <summary>Seconds; set by whoever builds the clip (the stand-in reads no audio data).</summary>
        public float length { get; set; }

        public AudioDataLoadState loadState { get { return m_LoadState; } }

        public bool LoadAudioData()
        {
            m_LoadState = AudioDataLoadState.Loaded;
            return true;
        }

        public bool UnloadAudioData()
        {
            m_LoadState = AudioDataLoadState.Unloaded;
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_StartTime;

        public AudioSource()
        {
            volume = 1f;
            pitch = 1f;
        }

        public AudioClip clip { get; set; }
        public float volume { get; set; }
        public float pitch { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; }

        public bool isPlaying
        {
            get
            {
                if (m_Playing && !loop)
                {
                    float length = clip != null ? clip.length : 0f;
                    float rate = pitch != 0f ? System.Math.Abs(pitch) : 1f;
                    if (Time.time - m_StartTime >= length / rate) m_Playing = false;
                }
                return m_Playing;
            }
        }

        public void Play()
        {
            m_Playing = clip != null;
            m_StartTime = Time.time;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        /// <summary>
        /// Does the same as Stop here, so no playback position is kept, whereas Unity keeps the
        /// position so that playback can be resumed.
        /// </summary>
        public void Pause()
        {
            m_Playing = false;
        }

        /// <summary>
        /// Both overloads do nothing and leave isPlaying unchanged; Unity plays the clip alongside
        /// the source's own sound.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}
