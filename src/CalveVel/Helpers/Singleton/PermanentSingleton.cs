/*
 * Gives a MonoBehaviour type T one instance that survives scene loads. Instance and Awake both go
 * through CheckInstance. It adopts the first T found, destroys the others along with their parent
 * chains, or creates a GameObject named after T when none exists. The adopted object and its
 * ancestors are marked DontDestroyOnLoad, and a static flag makes Init run once per adoption. Once
 * the adopted instance is destroyed, IsDestroed stops new GameObjects from being created, so
 * Instance can return null.
 */
using UnityEngine;

namespace CalveVel.Helpers.Singleton
{
    public abstract class PermanentSingleton<T> : SingletonMonoBehaviourBase where T : SingletonMonoBehaviourBase
    {
        /// <summary>
        /// Static fields belong to each closed generic type, so every T has its own lock, flags and
        /// instance.
        /// </summary>
        private static object _lockObj = new object();
        private static bool _isInit;
        /// <summary>
        /// Public and writable. The shown code sets it only when the adopted instance is destroyed,
        /// and from then on CreateSingleton no longer builds a new object.
        /// </summary>
        public static bool IsDestroed = false;

        private static T _instance = null;
        protected PermanentSingleton()
        {
        }

        public static bool Exist
        {
            get
            {
                return _instance != null;
            }
        }

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    return CheckInstance();
                }
                else
                {
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Unlike Instance, this neither searches nor creates, so it may return null.
        /// </summary>
        public static T GetInstance()
        {
            return _instance;
        }

        private void Awake()
        {
            CheckInstance();
        }

        public override void Init()
        {
            //nothing to do
        }

        public static bool IsInitied()
        {
            return _instance != null;
        }

        public static void InstantiateSingleton()
        {
            // Reading Instance starts the search-or-create. It returns null only when IsDestroed
            // blocks creation and no T is in the scene.
            if (Instance == null)
            {
                Debug.LogError("Error Instantiate " + typeof(T));
            }
        }

        private static T CheckInstance()
        {
            lock (_lockObj)
            {             
                T[] foundSigletoneInstances = FindObjectsOfType<T>();
                // If nothing is held yet, the first found object is adopted; every later one that
                // differs is destroyed with its parent chain. Example: with nothing held and A and
                // B found, A is adopted and B is destroyed along with all its ancestors.
                if (foundSigletoneInstances != null && foundSigletoneInstances.Length > 0)
                {
                    for (int i = 0; i < foundSigletoneInstances.Length; ++i)
                    {
                        if (_instance != null && _instance != foundSigletoneInstances[i])
                        {
                            DestroyRecursive(foundSigletoneInstances[i].transform);
                        }

                        if (_instance == null)
                        {
                            CreateSingleton(foundSigletoneInstances[i]);
                        }
                    }
                }
                else
                {
                    // Reached only when the scene holds no T at all.
                    return CreateSingleton(null);
                }

                return _instance;
            }
        }

        private static T CreateSingleton(T instance)
        {
            lock (_lockObj)
            {
                if(instance != null)
                {
                    _instance = instance;
                    // DontDestroyOnLoad only keeps root objects, so SetNotDestroyedObject walks up
                    // through every parent.
                    SetNotDestroyedObject(_instance.transform);

                    if (_isInit == false)
                    {
                        _instance.Init();
                        _isInit = true;
                    }

                    return _instance;
                }
                else if(IsDestroed == false)
                {
                    GameObject newGameObj = new GameObject(typeof(T).Name);
                    _instance = newGameObj.AddComponent<T>();
                    SetNotDestroyedObject(newGameObj.transform);

                    if (_isInit == false)
                    {
                        _instance.Init();
                        _isInit = true;
                    }
                }

                return _instance;
            }
        }

        private static void SetNotDestroyedObject(Transform currenTransform)
        {
            // Skipped outside play mode, where DontDestroyOnLoad cannot be used.
            if (!UnityEngine.Application.isPlaying)
            {
                return;
            }

            DontDestroyOnLoad(currenTransform.gameObject);
            if (currenTransform.parent != null)
            {
                SetNotDestroyedObject(currenTransform.parent);
            }
        }

        private void OnDestroy()
        {
            if (!UnityEngine.Application.isPlaying)
            {
                return;
            }

            Dispose();
            // Static state is cleared only when the adopted object is the one being destroyed, so
            // destroying a duplicate leaves the singleton in place.
            if (_instance == this)
            {
                _instance = null;
                _isInit = false;
                IsDestroed = true;
            }
            DestroyRecursive(transform);
            Destroy(gameObject);
        }

        public override void Dispose()
        {
            if (!UnityEngine.Application.isPlaying)
            {
                return;
            }

            Destroy(gameObject);
        }

        /// <summary>
        /// Recurses to the root first, then destroys each object on the way back, so the whole
        /// parent chain goes, not just this object.
        /// </summary>
        private static void DestroyRecursive(Transform currenTransform)
        {
            if (!UnityEngine.Application.isPlaying)
            {
                return;
            }

            if (currenTransform.parent != null)
            {
                DestroyRecursive(currenTransform.parent);
            }
            Destroy(currenTransform.gameObject);
        }
    }
}
