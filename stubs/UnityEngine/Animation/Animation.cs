// Stand-in for UnityEngine.Animation (the legacy clip player): it keeps which clip plays; with no clip data each
// clip counts as lasting one second of game time, after which it is no longer playing. The clips' animation events
// the code waits on are named in the scene table (clipEvents, trigger naming the clip) and sent when their clip plays.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour, IEnumerable
    {
        /// <summary>The length every clip is taken to have.</summary>
        public const float ClipLength = 1f;

        string m_Clip;
        float m_StartTime;
        bool m_Playing;
        readonly List<AnimationState> m_States = new List<AnimationState>();

        /// <summary>The clips' animation events, from the scene table (trigger is the clip's name).</summary>
        public AnimatorClipEvent[] clipEvents = new AnimatorClipEvent[0];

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
            GetState(animation);
            m_StartTime = Time.time;
            m_Playing = true;
            // the clip played stops the others, and their events with them
            foreach (AnimatorClipEvent clipEvent in clipEvents)
            {
                foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
                {
                    if (EngineLoop.FindMethod(behaviour.GetType(), clipEvent.functionName, 0) == null)
                        continue;
                    EngineLoop.CancelInvoke(behaviour, clipEvent.functionName);
                    if (clipEvent.trigger == animation)
                        EngineLoop.AddInvoke(behaviour, clipEvent.functionName, clipEvent.time, -1f);
                }
            }
            return true;
        }

        public bool Play(string animation, PlayMode mode)
        {
            return Play(animation);
        }

        /// <summary>The states of the clips known here: the default clip and each clip played.</summary>
        public IEnumerator GetEnumerator()
        {
            if (!string.IsNullOrEmpty(clipName)) GetState(clipName);
            return m_States.GetEnumerator();
        }

        AnimationState GetState(string name)
        {
            var state = m_States.Find(s => s.name == name);
            if (state == null)
            {
                state = new AnimationState { name = name };
                m_States.Add(state);
            }
            return state;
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
