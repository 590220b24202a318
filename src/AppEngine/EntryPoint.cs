/*
 * Keeps a single EntryPoint alive across scenes. On Start it creates the XSF server on its own
 * persistent GameObject, initializes a FileManager with it, and hands both to the HTTP and profile
 * manager singletons. It then runs the scene's local bootstrapper, both now and after every later
 * scene load, so per-scene setup finds these services already wired.
 */
using Calvevel.Xsf;
using CalveVel.Helpers.FileSystem;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AppEngine
{
    public class EntryPoint : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to awake; any later copy finds it non-null and removes itself.
        /// </summary>
        private static EntryPoint _instance;

        public void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(this);
            }
            else
            {
                Debug.LogWarning("Only one instance of EntryPoint allowed");
                // Destroy(this) removes only this component; its GameObject stays in the scene.
                Destroy(this);
            }
        }

        private void Start()
        {
            CustomXsfServer server = new GameObject("XsfServer").AddComponent<CustomXsfServer>();
            DontDestroyOnLoad(server.gameObject);
            server.Init(new XsfInteractionDependency(), null);

            FileManager fileManager = new FileManager();
            fileManager.Init(server);

            PermanentSingleton<XSFHttpManager>.Instance.SetDependency(server, fileManager);
            PermanentSingleton<XSFProfileManager>.Instance.SetDependency(server);

            // Removing the handler first keeps it from being registered twice, which would run
            // each bootstrapper twice per load.
            SceneManager.sceneLoaded -= SceneLoaded;
            SceneManager.sceneLoaded += SceneLoaded;

            // The scene open at startup loaded before this subscription existed, so its
            // bootstrapper is run directly here.
            ProcessLocalBootstrapper("Start");
        }

        private void SceneLoaded(Scene loadedScene, LoadSceneMode loadSceneMode)
        {
            ProcessLocalBootstrapper(loadedScene.name);
        }

        private void ProcessLocalBootstrapper(string currentScene)
        {
            LocalBootstrapperBase localBootstrapper = FindObjectOfType<LocalBootstrapperBase>();
            if (localBootstrapper != null)
            {
                localBootstrapper.Init();
            }
        }
    }
}
