using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests.Support
{
    // One run of the game in this process, as the player runs it: the game-server stand-in on a free
    // port, the engine pointed at a data folder, the player's scene table and server setting, then the
    // "Start" scene and the frame loop stepped by the test. Stop ends the run as the player does
    // (OnApplicationQuit, PlayerPrefs saved); a new Start with the same data folder is the next launch.
    // Tests using it belong to [Collection("Engine")].
    public sealed class GameRun : IDisposable
    {
        public const float FrameSeconds = 1f / 30f;

        static readonly string s_Root = FindRoot();

        readonly GameServer.Server _server;
        readonly List<string> _log = new List<string>();
        readonly object _logLock = new object();
        bool _stopped;

        /// <summary>The repository's root (the folder holding Game.sln).</summary>
        public static string Root { get { return s_Root; } }

        /// <summary>Application.persistentDataPath of this run.</summary>
        public string DataFolder { get; private set; }

        /// <summary>The server stand-in's data folder (kept with the run's data folder).</summary>
        public string ServerFolder { get; private set; }

        /// <summary>The server stand-in's address, or null when the run has none.</summary>
        public string ServerUrl { get; private set; }

        public string ActiveSceneName { get { return SceneManager.GetActiveScene().name; } }

        GameRun(string dataFolder, bool withServer, string deviceId, string filesFolder, string resourcesFolder)
        {
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "gamerun-" + Guid.NewGuid().ToString("N"));
            ServerFolder = Path.Combine(DataFolder, "server");
            Directory.CreateDirectory(DataFolder);

            EngineLoop.Reset();
            ForgetHandlers(typeof(SceneManager));
            ForgetHandlers(typeof(Application));
            ResetStatics(typeof(AppEngine.EntryPoint).Assembly);
            EngineSettings.DataFolder = Path.Combine(DataFolder, "player");
            EngineSettings.ResourcesFolder = resourcesFolder ?? Path.Combine(s_Root, "src", "Resources");
            EngineSettings.DeviceId = deviceId;
            Application.logMessageReceived += OnLog;

            string url = "http://127.0.0.1:1";
            if (withServer)
            {
                _server = new GameServer.Server();
                _server.Start(FreePort(), ServerFolder, filesFolder ?? Path.Combine(s_Root, "src", "Resources", "JSON"));
                ServerUrl = _server.BaseUrl;
                url = ServerUrl;
            }
            Player.Program.SetServer(url);
            Player.Program.RegisterScenes(File.ReadAllText(Path.Combine(s_Root, "stubs", "Player", "scenes.json")));
            SceneManager.LoadScene("Start");
        }

        /// <summary>Starts the game from the "Start" scene. Pass the data folder of an earlier run to launch again
        /// on what it saved; withServer false leaves the server's address pointing at a closed port; filesFolder is the
        /// server's --files folder (default src/Resources/JSON); resourcesFolder is the player's --resources (default src/Resources).</summary>
        public static GameRun Start(string dataFolder = null, bool withServer = true, string deviceId = "test-device", string filesFolder = null, string resourcesFolder = null)
        {
            return new GameRun(dataFolder, withServer, deviceId, filesFolder, resourcesFolder);
        }

        /// <summary>The game's log lines (Debug.Log and the rest) since the start, "[Type] " before warnings and errors.</summary>
        public List<string> Log
        {
            get
            {
                lock (_logLock)
                    return new List<string>(_log);
            }
        }

        void OnLog(string condition, string stackTrace, LogType type)
        {
            lock (_logLock)
                _log.Add(type == LogType.Log ? condition : "[" + type + "] " + condition);
        }

        /// <summary>Runs frames of 1/30 s, giving web requests real time to finish.</summary>
        public void Step(int frames)
        {
            for (int i = 0; i < frames && !EngineLoop.QuitRequested; i++)
                Frame();
        }

        /// <summary>Runs frames until the condition holds or maxSeconds of game time have passed; returns the condition.</summary>
        public bool StepUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            Stopwatch clock = Stopwatch.StartNew();
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                // Web requests take real time; a stuck wait must not hold the test forever.
                if (EngineLoop.QuitRequested || Time.unscaledTime >= end || clock.Elapsed.TotalSeconds > maxSeconds + 30)
                    return condition();
                Frame();
            }
            return true;
        }

        /// <summary>Runs frames until the named scene is the active one.</summary>
        public bool StepUntilScene(string sceneName, float maxSeconds = 30f)
        {
            return StepUntil(() => ActiveSceneName == sceneName, maxSeconds);
        }

        // Outside work (web requests, the server's thread) gets real time: some of the game's code polls
        // a request each frame with `yield return null` rather than waiting on it.
        void Frame()
        {
            EngineLoop.Step(FrameSeconds);
            Thread.Sleep(EngineLoop.ExternalWaits > 0 ? 5 : 1);
        }

        /// <summary>The GDPR panel (asked on a first launch while the server wants an answer) is up.</summary>
        public bool ConsentAsked
        {
            get { return GameObject.Find("GDPR_Panel(Clone)") != null; }
        }

        /// <summary>Steps until the GDPR panel shows, then taps its accept button as the player would
        /// (a frame later: the buttons are wired in the panel's Start). False if it never showed.</summary>
        public bool AnswerConsent(float maxSeconds = 10f)
        {
            if (!StepUntil(() => ConsentAsked, maxSeconds))
                return false;
            Step(2);
            Click("YesButton");
            return true;
        }

        /// <summary>Runs the boot to where it ends, level 1 ("(xHD) Game") on a first launch, else the map
        /// ("(xHD) Menu"), accepting the GDPR panel if it is asked. False if neither scene was reached.</summary>
        public bool Boot(float maxSeconds = 60f)
        {
            Func<bool> played = () => ActiveSceneName == "(xHD) Game" || ActiveSceneName == "(xHD) Menu";
            if (!StepUntil(() => ConsentAsked || played(), maxSeconds))
                return false;
            if (ConsentAsked)
                AnswerConsent();
            return StepUntil(played, maxSeconds);
        }

        /// <summary>A tap on the active object of that name or path, as the player's `click` command.</summary>
        public void Click(string nameOrPath)
        {
            Player.Program.Run("click " + nameOrPath);
        }

        /// <summary>Any of the player's commands (click, press/move/release X Y, key K, pause, resume, screen).</summary>
        public void Command(string line)
        {
            Player.Program.Run(line);
        }

        /// <summary>The player's `key` command: the key is down for one frame, then up (the player releases it after the frame).</summary>
        public void Key(KeyCode key)
        {
            Command("key " + key);
            Step(1);
            Input.QueueKey(key, false);
            Step(1);
        }

        public void Pause()
        {
            EngineLoop.SendApplicationPause(true);
        }

        public void Resume()
        {
            EngineLoop.SendApplicationPause(false);
        }

        /// <summary>The screen as the player's `screen` command prints it: active objects with their labels' text.</summary>
        public string Screen()
        {
            return Player.Program.ScreenText();
        }

        /// <summary>Ends the run as the player does: OnApplicationQuit, PlayerPrefs saved, server stopped, engine cleared.</summary>
        public void Stop()
        {
            End(true);
        }

        /// <summary>Ends the run as the system ends a backgrounded app: no OnApplicationQuit, PlayerPrefs as the game last saved them.</summary>
        public void Kill()
        {
            End(false);
        }

        void End(bool quit)
        {
            if (_stopped)
                return;
            _stopped = true;
            try
            {
                if (quit)
                {
                    EngineLoop.SendApplicationQuit();
                    PlayerPrefs.Save();
                }
            }
            finally
            {
                Application.logMessageReceived -= OnLog;
                if (_server != null)
                    _server.Stop();
                EngineLoop.Reset();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>Deletes the run's folders (after Stop).</summary>
        public void Delete()
        {
            Stop();
            try
            {
                if (Directory.Exists(DataFolder))
                    Directory.Delete(DataFolder, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>Copies the game's resources (src/Resources) into folder/Resources, for a test that changes
        /// some of them, and returns the copy's path.</summary>
        public static string CopyResources(string folder)
        {
            string source = Path.Combine(Root, "src", "Resources");
            string copy = Path.Combine(folder, "Resources");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(copy, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return copy;
        }

        /// <summary>Clears what earlier runs left in the engine and the game's statics, as a new process starts,
        /// for tests that drive the game's controllers without a run.</summary>
        public static void ResetGame()
        {
            EngineLoop.Reset();
            ForgetHandlers(typeof(SceneManager));
            ForgetHandlers(typeof(Application));
            ResetStatics(typeof(AppEngine.EntryPoint).Assembly);
        }

        // A launch is a new process: the game's statics (singleton instances, "already shown" flags, the
        // plug-in stand-ins' state) start as the type initializers set them, not as the last run left them.
        static void ResetStatics(Assembly game)
        {
            HashSet<Type> types = new HashSet<Type>();
            foreach (Type type in game.GetTypes())
            {
                for (Type t = type; t != null && t.Assembly == game; t = t.BaseType)
                {
                    if (!t.ContainsGenericParameters)
                        types.Add(t);
                }
            }
            foreach (Type type in types)
            {
                bool mutable = false;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsLiteral || field.IsInitOnly)
                        continue;
                    mutable = true;
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
                if (!mutable || type.TypeInitializer == null)
                    continue;
                try
                {
                    RunTypeInitializer(type.TypeInitializer);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[gamerun] " + type.FullName + " static reset: " + e.GetBaseException().Message);
                }
            }
            ForgetMessageHandlers(types);
        }

        // The game's message hub keeps one static handler list a message type (a closed generic, which the
        // reset above does not reach): the last run's quest, chest and trigger controllers would still answer.
        static void ForgetMessageHandlers(HashSet<Type> types)
        {
            Type hub = typeof(Assets.Scripts.EventNotificationSystem.EventNotification);
            Type safe = hub.GetNestedType("SafeEventNotification`1", BindingFlags.NonPublic);
            Type unsafeEvent = hub.GetNestedType("UnsafeEventNotification`1", BindingFlags.NonPublic);
            HashSet<Type> messages = new HashSet<Type>();
            foreach (Type type in types)
            {
                foreach (Type face in type.GetInterfaces())
                {
                    if (face.IsGenericType && face.GetGenericTypeDefinition() == typeof(Assets.Scripts.EventNotificationSystem.IHandleEventMessage<>))
                        messages.Add(face.GetGenericArguments()[0]);
                }
            }
            foreach (Type message in messages)
            {
                if (message.ContainsGenericParameters)
                    continue;
                ((System.Collections.IList)safe.MakeGenericType(message).GetField("_handlers", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
                FieldInfo handler = unsafeEvent.MakeGenericType(message).GetField("Event", BindingFlags.Static | BindingFlags.NonPublic);
                if (handler != null)
                    handler.SetValue(null, null);
            }
        }

        // The engine's static events (sceneLoaded, logMessageReceived) lose the last run's handlers.
        static void ForgetHandlers(Type engineType)
        {
            foreach (FieldInfo field in engineType.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                    field.SetValue(null, null);
            }
        }

        // ConstructorInfo.Invoke does not run a type initializer a second time; a call through its code
        // pointer does (for shared generic code the pointer is an instantiating stub).
        static void RunTypeInitializer(ConstructorInfo initializer)
        {
            DynamicMethod method = new DynamicMethod("RerunTypeInitializer", typeof(void), Type.EmptyTypes, typeof(GameRun).Module, true);
            ILGenerator il = method.GetILGenerator();
            il.Emit(OpCodes.Ldc_I8, (long)initializer.MethodHandle.GetFunctionPointer());
            il.Emit(OpCodes.Conv_I);
            il.EmitCalli(OpCodes.Calli, CallingConventions.Standard, typeof(void), Type.EmptyTypes, null);
            il.Emit(OpCodes.Ret);
            ((Action)method.CreateDelegate(typeof(Action)))();
        }

        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string FindRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (dir != null && !File.Exists(Path.Combine(dir, "Game.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir ?? Directory.GetCurrentDirectory();
        }
    }
}
