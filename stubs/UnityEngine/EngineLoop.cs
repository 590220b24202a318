// Stand-in for Unity's native player loop: the messages (Awake ... OnDestroy), coroutines, Invoke and
// deferred Destroy, stepped by the player (stubs/Player) or a test through Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static GameObject s_Constructing;
        internal static bool s_CreatingAsset;
        internal static int s_DeferAwake;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> s_TimedDestroy = new List<KeyValuePair<float, Object>>();
        static readonly List<AsyncOperation> s_Watched = new List<AsyncOperation>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        static readonly Dictionary<string, int> s_Failures = new Dictionary<string, int>();
        static int s_Stamp;
        static float s_FixedAccumulator;

        /// <summary>Set by Application.Quit; the player stops its loop when it sees it.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Called once per fixed step, after FixedUpdate (Physics2D hooks in here).</summary>
        public static event Action FixedStepCallbacks;

        /// <summary>Coroutines now waiting on an AsyncOperation or a CustomYieldInstruction (web requests and the like).</summary>
        public static int ExternalWaits { get; private set; }

        class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Rate;
        }

        internal enum Wait
        {
            None,
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Routine,
            Async,
            Custom
        }

        /// <summary>Runs one frame: FixedUpdate, Start, Update, Invoke, coroutines, LateUpdate, end of frame, Destroy.</summary>
        public static void Step(float deltaSeconds)
        {
            Time.Advance(deltaSeconds);
            Input.BeginFrame();

            s_FixedAccumulator += Time.deltaTime;
            while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.s_InFixed = true;
                CallAll("FixedUpdate", true);
                if (FixedStepCallbacks != null)
                    FixedStepCallbacks();
                Time.s_InFixed = false;
                ResumeCoroutines(Wait.FixedUpdate);
            }

            SceneManagement.SceneManager.ProcessPending();
            RaiseFinishedOperations();
            // Start runs only here, after the fixed steps, and FixedUpdate skips behaviours that
            // have not started, so a new behaviour gets no FixedUpdate on its first frame; Unity
            // calls Start before an object's first FixedUpdate.
            RunStarts();
            CallAll("Update", true);
            RunInvokes();
            ResumeCoroutines(Wait.NextFrame);
            CallAll("LateUpdate", true);
            // Nothing is rendered, so WaitForEndOfFrame resumes right after LateUpdate, whereas
            // Unity resumes it after cameras and GUI have rendered the frame.
            ResumeCoroutines(Wait.EndOfFrame);
            RunDestroys();
            Input.EndFrame();
        }

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour.</summary>
        public static void SendApplicationPause(bool paused)
        {
            SendToAll("OnApplicationPause", paused);
        }

        /// <summary>Sends OnApplicationFocus(focus) to every active behaviour.</summary>
        public static void SendApplicationFocus(bool focus)
        {
            SendToAll("OnApplicationFocus", focus);
        }

        /// <summary>Sends OnApplicationQuit to every active behaviour, as the player does before it ends.</summary>
        public static void SendApplicationQuit()
        {
            SendToAll("OnApplicationQuit", null);
        }

        static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.isActiveAndEnabled)
                    SendTo(mb, message, arg);
            }
        }

        internal static void Register(GameObject go)
        {
            if (!go.m_IsAsset)
                s_Objects.Add(go);
        }

        internal static List<GameObject> AllGameObjects()
        {
            List<GameObject> result = new List<GameObject>(s_Objects.Count);
            foreach (GameObject go in s_Objects)
            {
                if (!go.m_Destroyed)
                    result.Add(go);
            }
            return result;
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> result = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed)
                    continue;
                foreach (Component c in go.m_Components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.m_Destroyed)
                        result.Add(mb);
                }
            }
            return result;
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "|" + name + "|" + argCount;
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_Methods[key] = found;
            return found;
        }

        static object Call(Object target, MethodInfo method, object[] args)
        {
            try
            {
                object result = method.Invoke(target, args);
                MonoBehaviour mb = target as MonoBehaviour;
                IEnumerator routine = result as IEnumerator;
                if (routine != null && mb != null && method.Name == "Start" && mb.isActiveAndEnabled)
                    StartCoroutine(mb, routine, null);
                return result;
            }
            catch (TargetInvocationException e)
            {
                LogCallException(e.InnerException ?? e, target, method);
            }
            catch (Exception e)
            {
                LogCallException(e, target, method);
            }
            return null;
        }

        // A message that fails every frame (Update on a half-set-up object) is reported a few times, not 30 times a second.
        static void LogCallException(Exception e, Object target, MethodInfo method)
        {
            string key = method.DeclaringType.FullName + "." + method.Name + "|" + e.GetType().FullName + "|" + e.Message;
            int count;
            s_Failures.TryGetValue(key, out count);
            s_Failures[key] = ++count;
            // Failures are counted by declaring type, method, exception type and message, so the
            // first three identical ones are logged and the warning follows the third, after which
            // they stay silent until Reset. Unity logs every exception.
            if (count <= 3)
                Debug.LogException(e, target);
            if (count == 3)
                Debug.LogWarning("Engine: further identical exceptions from " + method.DeclaringType.FullName + "." + method.Name + " are not shown");
        }

        /// <summary>Calls a message without arguments if the object's class declares it (ScriptableObject Awake/OnEnable).</summary>
        internal static void CallOptional(Object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name, 0);
            if (m != null)
                Call(target, m, null);
        }

        /// <summary>Calls the named message on the behaviour if it declares it; true if it does.</summary>
        internal static bool SendTo(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 1);
            if (m != null)
            {
                Type p = m.GetParameters()[0].ParameterType;
                if (arg == null ? !p.IsValueType : p.IsInstanceOfType(arg))
                {
                    Call(mb, m, new[] { arg });
                    return true;
                }
            }
            m = FindMethod(mb.GetType(), name, 0);
            if (m == null)
                return false;
            Call(mb, m, null);
            return true;
        }

        static void CallAll(string name, bool startedOnly)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_Destroyed || !mb.isActiveAndEnabled || (startedOnly && !mb.m_Started))
                    continue;
                MethodInfo m = FindMethod(mb.GetType(), name, 0);
                if (m != null)
                    Call(mb, m, null);
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_Started || !mb.m_Awoken || mb.m_Destroyed || !mb.isActiveAndEnabled)
                    continue;
                mb.m_Started = true;
                MethodInfo m = FindMethod(mb.GetType(), "Start", 0);
                if (m != null)
                    Call(mb, m, null);
            }
        }

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                MethodInfo awake = FindMethod(mb.GetType(), "Awake", 0);
                if (awake != null)
                    Call(mb, awake, null);
            }
            if (!mb.m_Destroyed && mb.enabled && !mb.m_OnEnableCalled && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                MethodInfo onEnable = FindMethod(mb.GetType(), "OnEnable", 0);
                if (onEnable != null)
                    Call(mb, onEnable, null);
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableCalled)
                return;
            mb.m_OnEnableCalled = false;
            MethodInfo onDisable = FindMethod(mb.GetType(), "OnDisable", 0);
            if (onDisable != null)
                Call(mb, onDisable, null);
        }

        /// <summary>Runs Awake and OnEnable on the behaviours of an active hierarchy that have not had them (after a scene or a clone is built).</summary>
        internal static void Activate(GameObject root)
        {
            if (root.activeInHierarchy)
                HierarchyActiveChanged(root);
        }

        internal static void HierarchyActiveChanged(GameObject go)
        {
            if (go.m_Destroyed || go.m_IsAsset)
                return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed)
                    continue;
                if (active && s_DeferAwake == 0)
                    AwakeAndEnable(mb);
                else if (!active)
                {
                    Disable(mb);
                    StopCoroutines(mb, null, null, null);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                    HierarchyActiveChanged(child.m_GameObject);
            }
        }

        internal static void UpdateEnabledState(MonoBehaviour mb)
        {
            if (!mb.m_GameObject.activeInHierarchy || !mb.m_Awoken)
            {
                if (mb.enabled && mb.m_GameObject.activeInHierarchy && s_DeferAwake == 0)
                    AwakeAndEnable(mb);
                return;
            }
            if (mb.enabled)
                AwakeAndEnable(mb);
            else
                Disable(mb);
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f)
                s_TimedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            else if (!s_PendingDestroy.Contains(obj))
                s_PendingDestroy.Add(obj);
        }

        static void RunDestroys()
        {
            for (int i = s_TimedDestroy.Count - 1; i >= 0; i--)
            {
                if (s_TimedDestroy[i].Key <= Time.time)
                {
                    s_PendingDestroy.Add(s_TimedDestroy[i].Value);
                    s_TimedDestroy.RemoveAt(i);
                }
            }
            while (s_PendingDestroy.Count > 0)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in batch)
                    DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
                return;
            GameObject go = obj as GameObject;
            // Destroying a Transform here destroys its whole GameObject and children, while Unity
            // refuses to destroy a Transform component and logs an error instead.
            if (go == null && obj is Transform)
                go = ((Transform)obj).m_GameObject;
            if (go != null)
            {
                List<GameObject> all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour)
                            Disable((MonoBehaviour)c);
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray())
                        DestroyComponent(c);
                    g.m_Destroyed = true;
                    s_Objects.Remove(g);
                }
                Transform parent = go.transform.m_Parent;
                if (parent != null)
                    parent.m_Children.Remove(go.transform);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is MonoBehaviour)
                    Disable((MonoBehaviour)comp);
                DestroyComponent(comp);
                if (comp.m_GameObject != null)
                    comp.m_GameObject.m_Components.Remove(comp);
                return;
            }
            obj.m_Destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.m_Children)
                Collect(child.m_GameObject, all);
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed)
                return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(mb, null, null, null);
                CancelInvoke(mb, null);
                if (mb.m_Awoken)
                {
                    MethodInfo onDestroy = FindMethod(mb.GetType(), "OnDestroy", 0);
                    if (onDestroy != null)
                        Call(mb, onDestroy, null);
                }
            }
            c.m_Destroyed = true;
        }

        /// <summary>Destroys every object of the scene with the given handle (scene unload).</summary>
        internal static void DestroyScene(int handle)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (go.transform.m_Parent == null && go.m_Scene == handle)
                    DestroyNow(go);
            }
        }

        // ---- invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + Math.Max(0f, time), Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(e => e.Owner == (object)owner && (method == null || e.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(e => e.Owner == (object)owner && (method == null || e.Method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || e.Time > Time.time)
                    continue;
                if (e.Owner.m_Destroyed)
                {
                    s_Invokes.Remove(e);
                    continue;
                }
                if (e.Rate > 0f)
                    e.Time += e.Rate;
                else
                    s_Invokes.Remove(e);
                MethodInfo m = FindMethod(e.Owner.GetType(), e.Method, 0);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                else if (e.Owner.isActiveAndEnabled)
                    Call(e.Owner, m, null);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine(owner, routine, methodName);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine which, string methodName)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Owner != (object)owner || co.m_Done)
                    continue;
                if (routine != null && co.m_Root != routine)
                    continue;
                if (which != null && co != (object)which)
                    continue;
                if (methodName != null && co.m_MethodName != methodName)
                    continue;
                Finish(co);
            }
        }

        static void Finish(Coroutine co)
        {
            if (co.m_Wait == Wait.Async || co.m_Wait == Wait.Custom)
                ExternalWaits--;
            co.m_Wait = Wait.None;
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }

        static void Advance(Coroutine co)
        {
            if (co.m_Wait == Wait.Async || co.m_Wait == Wait.Custom)
                ExternalWaits--;
            co.m_Wait = Wait.None;
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.m_Owner);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                    return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                        Finish(co);
                    continue;
                }
                object current = top.Current;
                co.m_WaitFrame = Time.frameCount;
                co.m_Stamp = ++s_Stamp;
                co.m_Target = current;
                if (current is WaitForSeconds)
                {
                    co.m_Wait = Wait.Seconds;
                    co.m_Until = Time.time + ((WaitForSeconds)current).m_Seconds;
                }
                else if (current is WaitForEndOfFrame)
                    co.m_Wait = Wait.EndOfFrame;
                else if (current is WaitForFixedUpdate)
                    co.m_Wait = Wait.FixedUpdate;
                else if (current is Coroutine)
                    co.m_Wait = Wait.Routine;
                else if (current is AsyncOperation)
                    co.m_Wait = Wait.Async;
                else if (current is CustomYieldInstruction)
                    co.m_Wait = Wait.Custom;
                else if (current is IEnumerator)
                {
                    co.m_Stack.Push((IEnumerator)current);
                    continue;
                }
                else
                    co.m_Wait = Wait.NextFrame;
                if (co.m_Wait == Wait.Async || co.m_Wait == Wait.Custom)
                    ExternalWaits++;
                return;
            }
        }

        static bool Ready(Coroutine co, Wait phase, int phaseStamp)
        {
            if (co.m_Stamp >= phaseStamp)
                return false;
            switch (co.m_Wait)
            {
                case Wait.NextFrame:
                    return phase == Wait.NextFrame && co.m_WaitFrame < Time.frameCount;
                case Wait.Seconds:
                    return phase == Wait.NextFrame && co.m_Until <= Time.time && co.m_WaitFrame < Time.frameCount;
                case Wait.EndOfFrame:
                    return phase == Wait.EndOfFrame;
                case Wait.FixedUpdate:
                    return phase == Wait.FixedUpdate;
                case Wait.Routine:
                    return phase == Wait.NextFrame && ((Coroutine)co.m_Target).m_Done;
                case Wait.Async:
                    return phase == Wait.NextFrame && ((AsyncOperation)co.m_Target).isDone;
                case Wait.Custom:
                    return phase == Wait.NextFrame && !((CustomYieldInstruction)co.m_Target).keepWaiting;
            }
            return false;
        }

        static void ResumeCoroutines(Wait phase)
        {
            int phaseStamp = ++s_Stamp;
            Coroutine[] all = s_Coroutines.ToArray();
            // end-of-frame waits resume in the order they were yielded, as Unity's queue does
            if (phase == Wait.EndOfFrame)
                all = all.OrderBy(c => c.m_Stamp).ToArray();
            foreach (Coroutine co in all)
            {
                if (co.m_Done)
                    continue;
                if (co.m_Owner.m_Destroyed)
                {
                    Finish(co);
                    continue;
                }
                bool ready;
                try
                {
                    ready = Ready(co, phase, phaseStamp);
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.m_Owner);
                    Finish(co);
                    continue;
                }
                if (ready)
                    Advance(co);
            }
        }

        /// <summary>Raises the operation's completed event on the frame where it is first seen done (web requests finish on worker threads).</summary>
        internal static void WatchOperation(AsyncOperation operation)
        {
            s_Watched.Add(operation);
        }

        static void RaiseFinishedOperations()
        {
            foreach (AsyncOperation operation in s_Watched.ToArray())
            {
                if (!operation.isDone)
                    continue;
                s_Watched.Remove(operation);
                try
                {
                    operation.InvokeCompleted();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Forgets every object, coroutine and pending call (a fresh engine, for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (go.transform.m_Parent == null)
                    DestroyNow(go);
            }
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingDestroy.Clear();
            s_TimedDestroy.Clear();
            s_Watched.Clear();
            ExternalWaits = 0;
            QuitRequested = false;
            s_FixedAccumulator = 0f;
            Time.Reset();
            Resources.ClearCache();
            SceneManagement.SceneManager.Reset();
        }
    }
}
