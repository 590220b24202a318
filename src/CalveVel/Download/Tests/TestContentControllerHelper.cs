/*
 * Test-scene bootstrap for the content system. Awake initializes the logger before anything else
 * runs. Start then wires an XSF server into a file manager and the HTTP manager. It initializes
 * ContentController with the bundle version from build settings and shows the loading controller
 * object when that finishes.
 */
using UnityEngine;
using CalveVel.Download.ContentReceiver;
using CalveVel.Helpers.FileSystem;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;

namespace CalveVel.Download.Tests
{
    public sealed class TestContentControllerHelper : MonoBehaviour
    {
        // Fields
        private const string LOGGER_SERVER_URL = "https://game-server.example";

        [SerializeField]
        private GameObject _loadingController;

        // Methods
        private void Awake()
        {
            InitLogger();
        }

        private void Start()
        {
            var go = new GameObject("XsfServer");
            var xsfServer = go.AddComponent<CustomXsfServer>();
            // The server object is kept across scene loads. It is the same instance given to
            // FileManager and XSFHttpManager below.
            DontDestroyOnLoad(xsfServer.gameObject);
            xsfServer.Init(new Calvevel.Xsf.XsfInteractionDependency(), null);

            var fileVersionManager = new FileVersionManager();
            // The version manager must be initialized before FileManager.Init receives it.
            fileVersionManager.Init();

            var fileManager = new FileManager();
            fileManager.Init(xsfServer, fileVersionManager);
            PermanentSingleton<XSFHttpManager>.Instance.SetDependency(xsfServer, fileManager);

            // This uses the real build-settings provider, unlike the fixed-version providers in
            // the test controller.
            PermanentSingleton<ContentController>.Instance.Initialize(OnContentInitCallback, new ContentVersionBundleProvider());
        }

        private void OnContentInitCallback(bool obj)
        {
            // The loading controller is activated whether initialization reported true or false.
            _loadingController.SetActive(true);
        }

        private void InitLogger()
        {
            var configData = Melteria.Logger.Configuration.Model.ConfigTemplateManager.GetConfig("Default");
            PermanentSingleton<BubbleBirds5.Logger.LoggerController>.Instance.Initialize(configData,
                BubbleBirds5.Settings.GameplaySettings.Common.NumberLaunchSession, UIDUtility.GetDeviceID(), LOGGER_SERVER_URL);
        }
    }
}
