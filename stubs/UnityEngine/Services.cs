// Stand-in for the Unity engine's Time, Input, Application, Debug and Resources (UnityEngine), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    // Follows the host clock that EngineHost.Frame advances.
    public static class Time
    {
        internal static double clock, gameTime;
        internal static int frameCount;
        static float m_DeltaTime;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get { return m_DeltaTime; } }
        public static float time { get { return (float)gameTime; } }
        public static float realtimeSinceStartup { get { return (float)clock; } }

        internal static void Advance(float hostDelta)
        {
            frameCount++;
            clock += hostDelta;
            m_DeltaTime = hostDelta * timeScale;
            gameTime += m_DeltaTime;
        }

        internal static void Reset()
        {
            clock = gameTime = 0;
            frameCount = 0;
            m_DeltaTime = 0f;
            timeScale = 1f;
        }
    }

    // What the host queued (EngineHost.SetMouse, PressKey, SetTouches) becomes the input of the
    // next frame; queued mouse states are taken one per frame.
    public static class Input
    {
        static Queue<(Vector3, bool)> mouseQueue = new Queue<(Vector3, bool)>();
        internal static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static Touch[] pendingTouches;
        static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static Touch[] m_Touches = new Touch[0];
        static Vector3 m_MousePosition;
        static bool mouseHeld, mouseDown, mouseUp;

        public static Vector3 mousePosition { get { return m_MousePosition; } }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        // A pressed key is down (and held) for one frame and up in the next.
        public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        public static Touch[] touches { get { return (Touch[])m_Touches.Clone(); } }
        public static int touchCount { get { return m_Touches.Length; } }

        internal static void QueueMouse(Vector3 position, bool pressed) { mouseQueue.Enqueue((position, pressed)); }

        internal static void NextFrame()
        {
            bool pressed = mouseHeld;
            if (mouseQueue.Count > 0)
                (m_MousePosition, pressed) = mouseQueue.Dequeue();
            mouseDown = pressed && !mouseHeld;
            mouseUp = !pressed && mouseHeld;
            mouseHeld = pressed;
            keysUp = keysDown;
            keysDown = pendingKeys;
            pendingKeys = new HashSet<KeyCode>();
            if (pendingTouches != null)
                m_Touches = pendingTouches;
            pendingTouches = null;
        }

        internal static void Clear()
        {
            mouseQueue.Clear();
            pendingKeys.Clear();
            keysDown.Clear();
            keysUp.Clear();
            pendingTouches = null;
            m_Touches = new Touch[0];
            m_MousePosition = Vector3.zero;
            mouseHeld = mouseDown = mouseUp = false;
        }
    }

    // Quit, OpenURL and LoadLevel are reported to the host (EngineHost).
    public static class Application
    {
        public static string dataPath { get { return EngineHost.DataPath; } }
        public static NetworkReachability internetReachability { get { return EngineHost.InternetReachability; } }
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit() { EngineHost.QuitRequested = true; }
        public static void OpenURL(string url) { EngineHost.OpenedURLs.Add(url); }

        // The level loads at the end of the frame.
        public static void LoadLevel(string name) { EngineHost.pendingLevel = name; }
    }

    // Lines go to EngineHost.LogLines (and to the error stream unless EngineHost.LogToConsole is off).
    public static class Debug
    {
        public static void Log(object message) { Write(Text(message)); }
        public static void LogWarning(object message) { Write("Warning: " + Text(message)); }
        public static void LogError(object message) { Write("Error: " + Text(message)); }
        public static void LogException(Exception exception) { Write("Error: " + exception); }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        // Network callbacks log from other threads.
        static void Write(string line)
        {
            lock (EngineHost.LogLines)
                EngineHost.LogLines.Add(line);
            if (EngineHost.LogToConsole)
                Console.Error.WriteLine(line);
        }
    }

    // Loads from DataPath/Resources: a text file (.txt .xml .json .bytes .csv) as a TextAsset, any
    // other file as a blank Texture2D or Sprite (a PNG's size is kept). The same asset comes back
    // for the same path and type.
    public static class Resources
    {
        internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        static Object Load(string path, Type type)
        {
            Object asset;
            string key = type.Name + ":" + path;
            if (cache.TryGetValue(key, out asset))
                return asset;
            string file = Path.Combine(EngineHost.DataPath, "Resources", path);
            string folder = Path.GetDirectoryName(file), stem = Path.GetFileName(file);
            if (!Directory.Exists(folder))
                return null;
            foreach (string found in Directory.GetFiles(folder, stem + ".*"))
            {
                string extension = Path.GetExtension(found).ToLowerInvariant();
                if (Path.GetFileNameWithoutExtension(found) != stem || extension == ".meta")
                    continue;
                if (Array.IndexOf(textExtensions, extension) >= 0)
                    asset = new TextAsset(File.ReadAllText(found));
                else
                {
                    Texture2D texture = BlankTexture(found);
                    asset = type == typeof(Sprite) ? new Sprite { texture = texture } : texture;
                }
                asset.name = stem;
                if (type.IsInstanceOfType(asset))
                {
                    cache[key] = asset;
                    return asset;
                }
            }
            return null;
        }

        static Texture2D BlankTexture(string file)
        {
            byte[] head = new byte[24];
            using (FileStream stream = File.OpenRead(file))
                if (stream.Read(head, 0, 24) < 24 || head[1] != 'P' || head[2] != 'N' || head[3] != 'G')
                    return new Texture2D(1, 1);
            return new Texture2D(head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19], head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23]);
        }
    }
}
