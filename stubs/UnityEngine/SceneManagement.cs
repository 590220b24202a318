// Stand-in for UnityEngine.SceneManagement: loads the scenes of a table the player registers (each scene a
// JSON list of root objects, see ObjectBuilder), destroying the previous scene's objects except DontDestroyOnLoad ones.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public int handle
        {
            get { return m_Handle; }
        }

        public string name
        {
            get { return SceneManager.NameOf(m_Handle); }
        }

        public int buildIndex
        {
            get { return SceneManager.BuildIndexOf(m_Handle); }
        }

        public bool isLoaded
        {
            get { return SceneManager.IsLoaded(m_Handle); }
        }

        public bool IsValid()
        {
            return m_Handle > 0;
        }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (go.transform.parent == null && go.m_Scene == m_Handle)
                    roots.Add(go);
            }
            return roots.ToArray();
        }

        public override string ToString()
        {
            return name;
        }
    }

    public static class SceneManager
    {
        internal const int DontDestroyOnLoadHandle = -1;

        class SceneEntry
        {
            public string Name;
            public int BuildIndex;
            public string RootsJson;
        }

        class Loaded
        {
            public int Handle;
            public SceneEntry Entry;
        }

        class PendingLoad
        {
            public SceneEntry Entry;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
        }

        static readonly List<SceneEntry> s_Table = new List<SceneEntry>();
        static readonly List<Loaded> s_Loaded = new List<Loaded>();
        static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        static int s_NextHandle = 1;
        static int s_ActiveHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static int ActiveHandle
        {
            get { return s_ActiveHandle; }
        }

        /// <summary>Adds a scene to the table: its name, build index and the JSON list of its root objects.</summary>
        public static void RegisterScene(string name, int buildIndex, string rootsJson)
        {
            s_Table.RemoveAll(e => e.Name == name);
            s_Table.Add(new SceneEntry { Name = name, BuildIndex = buildIndex, RootsJson = rootsJson });
        }

        public static int sceneCount
        {
            get { return s_Loaded.Count; }
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(s_Loaded[index].Handle);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_ActiveHandle);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Queue(Find(sceneName), mode, null);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            // An index that is not in the table is dropped silently. Unity logs an error in that
            // case.
            Queue(s_Table.Find(e => e.BuildIndex == sceneBuildIndex), LoadSceneMode.Single, null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            SceneEntry entry = Find(sceneName);
            if (entry == null)
                return null;
            AsyncOperation op = new AsyncOperation();
            Queue(entry, mode, op);
            return op;
        }

        static SceneEntry Find(string sceneName)
        {
            SceneEntry entry = s_Table.Find(e => e.Name == sceneName);
            if (entry == null)
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            return entry;
        }

        static void Queue(SceneEntry entry, LoadSceneMode mode, AsyncOperation op)
        {
            if (entry != null)
                s_Pending.Add(new PendingLoad { Entry = entry, Mode = mode, Operation = op });
        }

        /// <summary>Finishes the loads asked for since the last frame (called by EngineLoop at the start of a frame).</summary>
        internal static void ProcessPending()
        {
            if (s_Pending.Count == 0)
                return;
            PendingLoad[] batch = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (PendingLoad p in batch)
            {
                if (p.Operation != null && !p.Operation.allowSceneActivation)
                {
                    p.Operation.SetProgress(0.9f);
                    s_Pending.Add(p);
                    continue;
                }
                // The whole scene is built in this single call at the start of the frame. Unity
                // spreads an asynchronous load over several frames, so progress climbs gradually
                // there.
                Load(p.Entry, p.Mode);
                if (p.Operation != null)
                    p.Operation.InvokeCompleted();
            }
        }

        static void Load(SceneEntry entry, LoadSceneMode mode)
        {
            Scene previous = new Scene(s_ActiveHandle);
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in EngineLoop.AllGameObjects())
                {
                    if (go.transform.parent == null && go.m_Scene != DontDestroyOnLoadHandle)
                        EngineLoop.DestroyNow(go);
                }
                Loaded[] old = s_Loaded.ToArray();
                s_Loaded.Clear();
                foreach (Loaded l in old)
                {
                    Raise(sceneUnloaded, h => h(new Scene(l.Handle)));
                }
            }
            Loaded loaded = new Loaded { Handle = s_NextHandle++, Entry = entry };
            s_Loaded.Add(loaded);
            int prevActive = s_ActiveHandle;
            if (mode == LoadSceneMode.Single)
                Time.s_LevelLoadTime = Time.time;
            Debug.Log("Engine: loading scene " + entry.Name);
            s_ActiveHandle = loaded.Handle;
            try
            {
                ObjectBuilder.Build(entry.RootsJson, false);
            }
            finally
            {
                if (mode == LoadSceneMode.Additive)
                    s_ActiveHandle = prevActive;
            }
            Scene scene = new Scene(loaded.Handle);
            Raise(sceneLoaded, h => h(scene, mode));
            if (prevActive != s_ActiveHandle)
                Raise(activeSceneChanged, h => h(previous, scene));
        }

        // Each handler runs on its own; an exception is logged, as Unity does, and the others still run.
        static void Raise<T>(T handlers, Action<T> call) where T : Delegate
        {
            if (handlers == null)
                return;
            foreach (Delegate d in handlers.GetInvocationList())
            {
                try
                {
                    call((T)d);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static string NameOf(int handle)
        {
            Loaded l = s_Loaded.Find(x => x.Handle == handle);
            if (l != null)
                return l.Entry.Name;
            return handle == DontDestroyOnLoadHandle ? "DontDestroyOnLoad" : string.Empty;
        }

        internal static int BuildIndexOf(int handle)
        {
            Loaded l = s_Loaded.Find(x => x.Handle == handle);
            return l != null ? l.Entry.BuildIndex : -1;
        }

        internal static bool IsLoaded(int handle)
        {
            return s_Loaded.Exists(x => x.Handle == handle) || handle == DontDestroyOnLoadHandle;
        }

        internal static void Reset()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            s_ActiveHandle = 0;
        }
    }
}
