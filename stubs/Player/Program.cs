// The start: a console program doing the Unity player's part: engine settings, the scene table, the first
// scene "Start", the frame loop, and commands read from standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        /// <summary>
        /// Every frame advances the engine by this fixed thirtieth of a second, whatever real time
        /// has passed, unlike the Unity player, whose Time.deltaTime follows the wall clock.
        /// </summary>
        const float FrameSeconds = 1f / 30f;

        static readonly ConcurrentQueue<string> s_Commands = new ConcurrentQueue<string>();
        static readonly List<KeyCode> s_KeysToRelease = new List<KeyCode>();
        static int s_WaitUntilFrame;
        static bool s_Quit;

        public static int Main(string[] args)
        {
            Dictionary<string, string> options = ReadOptions(args);
            if (options == null)
            {
                Console.Error.WriteLine("usage: Player [--data DIR] [--resources DIR] [--server URL (default http://127.0.0.1:5080)] [--seconds N] [--device-id ID] [--scenes FILE] [--realtime]");
                return 2;
            }
            string seconds = Option(options, "seconds", "PLAYER_SECONDS", null);
            float limit = seconds != null ? float.Parse(seconds, CultureInfo.InvariantCulture) : float.PositiveInfinity;
            // Without a time limit someone is driving the player by hand: frames follow the clock.
            bool realtime = options.ContainsKey("realtime") || seconds == null;

            EngineSettings.DataFolder = Option(options, "data", "PLAYER_DATA", "player-data");
            EngineSettings.ResourcesFolder = Option(options, "resources", "PLAYER_RESOURCES", "src/Resources");
            EngineSettings.DeviceId = Option(options, "device-id", "PLAYER_DEVICE_ID", "player-device");
            Console.WriteLine("[player] data " + Application.persistentDataPath + ", resources " + EngineSettings.ResourcesFolder);

            LoadGameAssembly();
            // The game's server is always this machine: the game-server stand-in, at the given address.
            SetServer(Option(options, "server", "PLAYER_SERVER", "http://127.0.0.1:5080").TrimEnd('/'));

            string scenes = Option(options, "scenes", "PLAYER_SCENES", Path.Combine(AppContext.BaseDirectory, "scenes.json"));
            RegisterScenes(File.ReadAllText(scenes));
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[player] scene loaded: " + scene.name);
            SceneManager.LoadScene("Start");

            Thread reader = new Thread(ReadInput) { IsBackground = true };
            reader.Start();

            // With --seconds and no --realtime, the loop sleeps only while a web request or other
            // outside wait is pending, so otherwise frames run back to back as fast as the machine
            // allows rather than at the clock's pace.
            while (!s_Quit && !EngineLoop.QuitRequested && Time.unscaledTime < limit)
            {
                RunCommands();
                if (s_Quit)
                    break;
                Stopwatch frameClock = Stopwatch.StartNew();
                EngineLoop.Step(FrameSeconds);
                // A key from the key command is held down for exactly one Step and released before
                // the next frame, whereas a real keyboard holds it for as long as the key stays
                // down.
                foreach (KeyCode key in s_KeysToRelease)
                    Input.QueueKey(key, false);
                s_KeysToRelease.Clear();
                // Web requests and other outside waits get real time to finish.
                if (realtime || EngineLoop.ExternalWaits > 0)
                {
                    int rest = (int)(FrameSeconds * 1000 - frameClock.ElapsedMilliseconds);
                    if (rest > 0)
                        Thread.Sleep(rest);
                }
            }

            EngineLoop.SendApplicationQuit();
            PlayerPrefs.Save();
            Console.WriteLine("[player] stopped after " + Time.frameCount + " frames (" + Time.unscaledTime.ToString("0.0", CultureInfo.InvariantCulture) + " s)");
            return 0;
        }

        static Dictionary<string, string> ReadOptions(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("--", StringComparison.Ordinal))
                    return null;
                string name = args[i].Substring(2);
                if (name == "realtime")
                    options[name] = "true";
                else if (i + 1 < args.Length)
                    options[name] = args[++i];
                else
                    return null;
            }
            return options;
        }

        static string Option(Dictionary<string, string> options, string name, string variable, string fallback)
        {
            string value;
            if (options.TryGetValue(name, out value))
                return value;
            value = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        static void LoadGameAssembly()
        {
            try
            {
                Assembly.Load("Assembly-CSharp");
            }
            catch (Exception e)
            {
                Console.WriteLine("[player] the game assembly did not load: " + e.Message);
            }
        }

        // The game's server addresses are public statics; set by name so the player builds whatever
        // part of the game is in the build.
        public static void SetServer(string server)
        {
            SetStatic("CalveVel.Helpers.XSF.XSFHttpConsts", "XSF_URL", server);
            SetStatic("CalveVel.Helpers.XSF.XSFHttpConsts", "XSF_STATIC_URL", server + "/builds");
            SetStatic("CalveVel.LeveUpdater.LuConsts", "XSF_URL", server + "/");
        }

        static void SetStatic(string typeName, string fieldName, string value)
        {
            Type type = ObjectBuilder.ResolveType(typeName);
            FieldInfo field = type == null ? null : type.GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            if (field == null || field.IsLiteral || field.IsInitOnly)
            {
                Console.WriteLine("[player] cannot set " + typeName + "." + fieldName);
                return;
            }
            field.SetValue(null, value);
            Console.WriteLine("[player] " + typeName + "." + fieldName + " = " + value);
        }

        public static void RegisterScenes(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                foreach (JsonElement scene in doc.RootElement.GetProperty("scenes").EnumerateArray())
                {
                    SceneManager.RegisterScene(scene.GetProperty("name").GetString(),
                        scene.GetProperty("buildIndex").GetInt32(),
                        scene.GetProperty("roots").GetRawText());
                }
            }
        }

        static void ReadInput()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
                s_Commands.Enqueue(line.Trim());
        }

        static void RunCommands()
        {
            string line;
            while (Time.frameCount >= s_WaitUntilFrame && s_Commands.TryDequeue(out line))
            {
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                    continue;
                Console.WriteLine("> " + line);
                try
                {
                    Run(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[player] " + line + ": " + e.Message);
                }
                if (s_Quit || EngineLoop.QuitRequested)
                    return;
            }
        }

        public static void Run(string line)
        {
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (command)
            {
                case "click":
                    Click(rest);
                    break;
                case "type":
                    TypeText(rest);
                    break;
                case "press":
                case "move":
                case "release":
                    Input.SetMouse(float.Parse(words[0], CultureInfo.InvariantCulture), float.Parse(words[1], CultureInfo.InvariantCulture));
                    if (command != "move")
                        Input.QueueMouseButton(command == "press");
                    break;
                case "key":
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), rest, true);
                    Input.QueueKey(key, true);
                    s_KeysToRelease.Add(key);
                    break;
                case "pause":
                    EngineLoop.SendApplicationPause(true);
                    break;
                case "resume":
                    EngineLoop.SendApplicationPause(false);
                    break;
                case "wait":
                    s_WaitUntilFrame = Time.frameCount + int.Parse(rest, CultureInfo.InvariantCulture);
                    break;
                case "waits":
                    s_WaitUntilFrame = Time.frameCount + (int)Math.Ceiling(float.Parse(rest, CultureInfo.InvariantCulture) / FrameSeconds);
                    break;
                case "screen":
                    PrintScreen();
                    break;
                case "quit":
                    s_Quit = true;
                    break;
                default:
                    Console.WriteLine("[player] commands: click NAME|PATH|LABEL, type NAME|PATH|LABEL = TEXT, press X Y, move X Y, release X Y, key KEYCODE, pause, resume, wait FRAMES, waits SECONDS, screen, quit");
                    break;
            }
        }

        // As NGUI's UICamera does on a tap: OnPress(true), OnPress(false), OnClick, sent to the object, or else
        // to the button of the row that shows the text on a label.
        static void Click(string nameOrPath)
        {
            // The target is picked by name, path or label text rather than by a camera raycast as
            // in NGUI, so colliders, widget depth and overlapping widgets play no part, and a
            // control covered by another one still gets the click.
            GameObject target = FindActiveObject(nameOrPath);
            if (target == null)
                target = FindRowButton(nameOrPath);
            if (target == null)
            {
                Console.WriteLine("[player] no active object " + nameOrPath);
                return;
            }
            target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }

        // As typing does: the text becomes the value of the input field of that name or path, or of the row
        // that shows the label.
        static void TypeText(string rest)
        {
            int equals = rest.IndexOf('=');
            string nameOrLabel = equals < 0 ? rest : rest.Substring(0, equals).Trim();
            string text = equals < 0 ? string.Empty : rest.Substring(equals + 1).Trim();
            UIInput input = null;
            GameObject target = FindActiveObject(nameOrLabel);
            if (target != null)
                input = target.GetComponent<UIInput>();
            else
            {
                UILabel label = FindLabel(nameOrLabel);
                if (label != null && label.transform.parent != null)
                    input = label.transform.parent.GetComponentInChildren<UIInput>();
            }
            if (input == null)
            {
                Console.WriteLine("[player] no input field " + nameOrLabel);
                return;
            }
            // Only the value is set: no key events are sent, so nothing that reacts to single
            // keystrokes sees any.
            input.value = text;
        }

        static GameObject FindActiveObject(string nameOrPath)
        {
            GameObject target = GameObject.Find(nameOrPath);
            if (target == null)
            {
                foreach (GameObject root in Roots())
                {
                    target = FindActive(root.transform, nameOrPath);
                    if (target != null)
                        break;
                }
            }
            return target;
        }

        // The button or toggle that holds the label, or else the first button of the label's row.
        static GameObject FindRowButton(string text)
        {
            UILabel label = FindLabel(text);
            if (label == null)
                return null;
            for (Transform t = label.transform; t != null; t = t.parent)
            {
                if (t.GetComponent<UIButton>() != null || t.GetComponent<UIToggle>() != null)
                    return t.gameObject;
            }
            UIButton button = label.transform.parent != null ? label.transform.parent.GetComponentInChildren<UIButton>() : null;
            return button != null ? button.gameObject : null;
        }

        static UILabel FindLabel(string text)
        {
            foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
            {
                if (label.text == text)
                    return label;
            }
            return null;
        }

        static GameObject FindActive(Transform t, string name)
        {
            if (!t.gameObject.activeInHierarchy)
                return null;
            if (t.name == name)
                return t.gameObject;
            foreach (Transform child in t)
            {
                GameObject found = FindActive(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        static List<GameObject> Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
            {
                if (go.transform.parent == null)
                    roots.Add(go);
            }
            return roots;
        }

        static void PrintScreen()
        {
            Console.Write(ScreenText());
        }

        /// <summary>The active objects of the loaded scenes with their labels' text, as `screen` prints them.</summary>
        public static string ScreenText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in Roots())
                PrintTree(root.transform, 0, sb);
            return sb.ToString();
        }

        static void PrintTree(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy)
                return;
            sb.Append(' ', depth * 2).Append(t.name);
            foreach (Component c in t.GetComponents<Component>())
            {
                PropertyInfo text = c.GetType().GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
                if (text != null && text.PropertyType == typeof(string) && text.CanRead)
                {
                    string value = null;
                    try
                    {
                        value = (string)text.GetValue(c);
                    }
                    catch (Exception)
                    {
                    }
                    if (!string.IsNullOrEmpty(value))
                        sb.Append(" \"").Append(value.Replace("\n", "\\n")).Append('"');
                }
            }
            sb.Append('\n');
            foreach (Transform child in t)
                PrintTree(child, depth + 1, sb);
        }
    }
}
