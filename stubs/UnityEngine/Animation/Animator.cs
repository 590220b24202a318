// Stand-in for UnityEngine.Animator, AnimatorStateInfo, RuntimeAnimatorController and StateMachineBehaviour: the
// animator keeps its parameters and speed; there is no state machine, so no state callbacks are raised. The clips'
// animation events the code waits on are named in the scene table (clipEvents) and sent when their trigger is set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public int shortNameHash { get; internal set; }

        public bool IsName(string name)
        {
            return Animator.StringToHash(name) == shortNameHash;
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    /// <summary>
    /// An animation event of the clip a trigger starts (Unity keeps it in the clip): time seconds after the
    /// trigger is set, functionName is called on the animator's object.
    /// </summary>
    [Serializable]
    public class AnimatorClipEvent
    {
        public string trigger;
        public float time;
        public string functionName;
    }

    public class Animator : Behaviour
    {
        /// <summary>The clips' animation events, from the scene table.</summary>
        public AnimatorClipEvent[] clipEvents = new AnimatorClipEvent[0];

        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        readonly HashSet<int> m_Triggers = new HashSet<int>();
        int m_State;

        public Animator()
        {
            speed = 1f;
        }

        public float speed { get; set; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public static int StringToHash(string name)
        {
            // FNV-1a: a stable id for a parameter or state name
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name ?? string.Empty)
                {
                    hash ^= c;
                    hash *= 16777619;
                }
                return (int)hash;
            }
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id)
        {
            m_Triggers.Add(id);
            foreach (AnimatorClipEvent clipEvent in clipEvents)
            {
                if (StringToHash(clipEvent.trigger) != id)
                    continue;
                foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
                {
                    if (EngineLoop.FindMethod(behaviour.GetType(), clipEvent.functionName, 0) != null)
                        EngineLoop.AddInvoke(behaviour, clipEvent.functionName, clipEvent.time, -1f);
                }
            }
        }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_Triggers.Remove(id); }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { m_Bools[id] = value; }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { m_Ints[id] = value; }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { m_Floats[id] = value; }

        public void Play(string stateName) { m_State = StringToHash(stateName); }
        public void Play(string stateName, int layer) { Play(stateName); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(stateName); }
        public void Play(int stateNameHash) { m_State = stateNameHash; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.shortNameHash = m_State;
            info.normalizedTime = 1f;
            return info;
        }
    }
}
