/*
 * Scene-bound counterpart: it keeps one instance of T per scene and does not mark it
 * DontDestroyOnLoad. CheckInstance adopts the first T found and destroys the GameObjects of the
 * rest. When none exists it creates nothing, so Instance can return null. A static flag makes Init
 * run once per adoption. OnDestroy and Dispose clear the static reference only when it points at
 * this object, and a per-object flag makes teardown run once.
 */
using UnityEngine;
namespace CalveVel.Helpers.Singleton
{
    public abstract class Singleton<T> : SingletonMonoBehaviourBase, BubbleBirds5.Initializer.IInitializeItem where T : SingletonMonoBehaviourBase
    {
        private static object _lockObj = new object();
        private static bool _createdGameObj = false;
        private static bool _isQuitting;

        private static bool _isInit;

        /// <summary>
        /// Per-object, unlike the static fields, so each duplicate tears itself down only once.
        /// </summary>
        private bool _isDestroyed;

        private static T _instance = null;

        protected Singleton()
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

        private void Awake()
        {
            CheckInstance();
        }

        public override void Init()
        {
            //nothing to do
        }

        /// <summary>
        /// Lets a scene initializer chain a scene singleton: Init runs once when the instance is
        /// first found (Awake or Instance), so the step completes as soon as it is reached.
        /// </summary>
        public void Initialize(System.Action onComplete)
        {
            if (_instance == null)
            {
                CheckInstance();
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Nothing to release here; the singleton tears down in its own OnDestroy.
        /// </summary>
        public void Destroy()
        {
        }

        private void OnApplicationQuit()
        {
            _isQuitting = true;
        }

        private void OnDestroy()
        {
            // After this class's Dispose runs, _isDestroyed is already true, so the block below is
            // skipped.
            Dispose();
            if (_instance == this)
            {
                _instance = null;
            }

            if (_isDestroyed == false)
            {
                _isInit = false;
                _isDestroyed = true;
                if (_createdGameObj)
                {
                    Destroy(gameObject);
                }else
                {
                    Destroy(this);
                }
            }
        }

        public override void Dispose()
        {
            // Captured before the reference is cleared. _isInit is reset only for the adopted
            // instance, so destroying a duplicate does not make Init run again.
            bool isCurrent = _instance == this;
            if (isCurrent)
            {
                _instance = null;
            }

            if (_isDestroyed == false)
            {
                if (isCurrent)
                {
                    _isInit = false;
                }
                _isDestroyed = true;
                if (_createdGameObj)
                {
                    Destroy(gameObject);
                }else if(UnityEngine.Application.isPlaying)
                {
                    Destroy(this);
                }
            }
        }

        private static T CheckInstance()
        {
            lock (_lockObj)
            {
                T[] foundSigletoneInstances = FindObjectsOfType<T>();
                if (foundSigletoneInstances != null && foundSigletoneInstances.Length > 0)
                {
                    for (int i = 0; i < foundSigletoneInstances.Length; ++i)
                    {
                        if (_instance != null && _instance != foundSigletoneInstances[i])
                        {
                            // Only the duplicate's own GameObject is destroyed here, not its
                            // parents.
                            Destroy(foundSigletoneInstances[i].gameObject);
                        }

                        if (_instance == null)
                        {
                            CreateSingleton(foundSigletoneInstances[i]);
                        }
                    }
                }
                else
                {
                    // CreateSingleton ignores a null argument, so Instance stays null when the
                    // scene holds no T.
                    CreateSingleton(null);
                }

                return _instance;
            }
        }

        private static void CreateSingleton(T instance)
        {
            lock (_lockObj)
            {
                if(instance != null)
                {
                    _instance = instance;
                    if (_isInit == false)
                    {
                        _instance.Init();
                        _isInit = true;
                    }
                }
            }
        }
    }
}
