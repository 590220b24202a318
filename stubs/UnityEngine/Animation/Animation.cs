// Stand-in for UnityEngine.Animation (the legacy clip player): it keeps which clip plays; with no clip data each
// clip counts as lasting one second of game time, after which it is no longer playing.
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        /// <summary>The length every clip is taken to have.</summary>
        public const float ClipLength = 1f;

        string m_Clip;
        float m_StartTime;
        bool m_Playing;

        /// <summary>The default clip's name (what Play() plays).</summary>
        public string clipName { get; set; }

        public bool isPlaying
        {
            get
            {
                if (m_Playing && Time.time - m_StartTime >= ClipLength) m_Playing = false;
                return m_Playing;
            }
        }

        public bool IsPlaying(string name)
        {
            return isPlaying && m_Clip == name;
        }

        public bool Play()
        {
            return Play(clipName ?? string.Empty);
        }

        public bool Play(PlayMode mode)
        {
            return Play();
        }

        public bool Play(string animation)
        {
            m_Clip = animation;
            m_StartTime = Time.time;
            m_Playing = true;
            return true;
        }

        public bool Play(string animation, PlayMode mode)
        {
            return Play(animation);
        }

        public void Stop()
        {
            m_Playing = false;
        }

        public void Stop(string name)
        {
            if (m_Clip == name) m_Playing = false;
        }
    }
}
