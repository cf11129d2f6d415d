// Stand-in for the Unity engine's player loop (UnityEngine): the host API that builds scenes, runs frames and reads what the game did, for running the game's scripts without Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Every live GameObject (prefabs too) and MonoBehaviour, in creation order.
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<Object> destroyQueue = new List<Object>();
        // While above 0 (a scene being built, a clone being made) no message is sent.
        internal static int suspended;
        internal static bool inScene;
        static List<GameObject> sceneObjects = new List<GameObject>();
        internal static string pendingLevel;
        static Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        static List<string> pendingGuiClicks = new List<string>(), guiClicks = new List<string>();
        static string dataPath, playerPrefsPath;

        public static float FrameTime = 1f / 30f;
        public static bool QuitRequested;
        public static List<string> OpenedURLs = new List<string>();
        public static Action<string> LoadLevelHandler;
        public static string LastLoadedLevel;
        public static List<string> GuiLabels = new List<string>();
        public static List<string> LogLines = new List<string>();
        public static bool LogToConsole = true;
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        // The first folder named "Assets" walking up from the current directory, then from the
        // program's own folder.
        public static string DataPath
        {
            get
            {
                if (dataPath == null)
                    dataPath = FindAssets(Directory.GetCurrentDirectory()) ?? FindAssets(AppContext.BaseDirectory)
                        ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets");
                return dataPath;
            }
            set { dataPath = value; }
        }

        static string FindAssets(string start)
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Assets")))
                    return Path.Combine(d.FullName, "Assets");
            return null;
        }

        // Setting it reads the prefs from the new file.
        public static string PlayerPrefsPath
        {
            get
            {
                if (playerPrefsPath == null)
                {
                    string fromEnvironment = Environment.GetEnvironmentVariable("GAME_PLAYERPREFS");
                    playerPrefsPath = string.IsNullOrEmpty(fromEnvironment)
                        ? Path.GetFullPath(Path.Combine(DataPath, "..", "PlayerPrefs.txt")) : fromEnvironment;
                }
                return playerPrefsPath;
            }
            set
            {
                playerPrefsPath = value;
                PlayerPrefs.Reload();
            }
        }

        // The fields that the engine saves in a scene, for a host that gives a scene its values.
        public static FieldInfo[] SerializedFields(Type type) { return Serialization.Fields(type); }

        public static IEnumerable<GameObject> AllGameObjects
        {
            get
            {
                for (int i = 0; i < objects.Count; i++)
                    if (!objects[i].isPrefab)
                        yield return objects[i];
            }
        }

        // Destroys everything (with OnDisable / OnDestroy) and clears all engine state except the
        // host's settings; PlayerPrefs are read again from their file.
        public static void Reset()
        {
            suspended = 0;
            inScene = false;
            sceneObjects.Clear();
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null)
                    DestroyNow(go);
            foreach (GameObject go in objects)
                go.destroyed = true;
            foreach (MonoBehaviour mb in behaviours)
                mb.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            Coroutine.running.Clear();
            Input.Clear();
            GuiLabels.Clear();
            pendingGuiClicks.Clear();
            guiClicks.Clear();
            GUI.color = Color.white;
            GUI.depth = 0;
            QuitRequested = false;
            OpenedURLs.Clear();
            pendingLevel = null;
            LastLoadedLevel = null;
            Time.Reset();
            Random.Reset();
            Resources.cache.Clear();
            PlayerPrefs.Reload();
            lock (LogLines)
                LogLines.Clear();
        }

        public static void BeginScene()
        {
            inScene = true;
            suspended++;
        }

        // The scene's components are loaded (see Serialization.Deserialize), then, object by object
        // in creation order, the active ones get Awake and OnEnable.
        public static void EndScene()
        {
            inScene = false;
            suspended--;
            GameObject[] loaded = sceneObjects.ToArray();
            sceneObjects.Clear();
            foreach (GameObject go in loaded)
                if (!go.isPrefab)
                    foreach (Component c in go.components)
                        Serialization.Deserialize(c, 0);
            foreach (GameObject go in loaded)
                RefreshObject(go);
        }

        public static void MakePrefab(GameObject root)
        {
            root.isPrefab = true;
            foreach (Transform child in root.transform.children)
                MakePrefab(child.gameObject);
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (inScene)
                sceneObjects.Add(go);
        }

        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.NextFrame();
            // Start, also for components that an earlier Start created.
            List<MonoBehaviour> starting;
            do
            {
                starting = behaviours.FindAll(mb => mb.onEnableSent && !mb.started);
                foreach (MonoBehaviour mb in starting)
                    if (mb.onEnableSent && !mb.started)
                    {
                        mb.started = true;
                        Send(mb, "Start", null, false);
                    }
            } while (starting.Count > 0);
            SendToStarted("Update");
            Coroutine.ResumeAll(false);
            SendToStarted("LateUpdate");
            GuiLabels.Clear();
            guiClicks.AddRange(pendingGuiClicks);
            pendingGuiClicks.Clear();
            // OnGUI runs once per frame here. Unity calls it several times per frame, once for
            // each GUI event such as layout and repaint. So a click queued with ClickGuiButton is
            // seen only by this single pass, and guiClicks is emptied right after it.
            SendToStarted("OnGUI");
            guiClicks.Clear();
            Coroutine.ResumeAll(true);
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                foreach (GameObject go in objects.ToArray())
                    if (go.transform.parent == null && !go.dontDestroyOnLoad && !go.isPrefab)
                        DestroyNow(go);
                LastLoadedLevel = level;
                if (LoadLevelHandler != null)
                    LoadLevelHandler(level);
            }
        }

        static void SendToStarted(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.onEnableSent)
                    Send(mb, message, null, false);
        }

        // Frames of FrameTime until that much time has passed on the host clock (at least one).
        public static void Run(float seconds)
        {
            double end = Time.clock + seconds;
            do
                Frame(FrameTime);
            while (Time.clock + 1e-6 < end);
        }

        public static void Quit()
        {
            // Only OnApplicationQuit is sent, and nothing is torn down. Unity disables and
            // destroys every object after this message. Here OnDisable and OnDestroy come only
            // when Reset destroys the root objects.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && !mb.gameObject.isPrefab)
                    Send(mb, "OnApplicationQuit", null, false);
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && !mb.gameObject.isPrefab)
                    Send(mb, "OnApplicationPause", paused, true);
        }

        public static void SetMouse(Vector3 screenPosition, bool pressed) { Input.QueueMouse(screenPosition, pressed); }

        public static void PressKey(KeyCode key) { Input.pendingKeys.Add(key); }

        public static void SetTouches(params Touch[] touches) { Input.pendingTouches = touches; }

        public static void ClickGuiButton(string text) { pendingGuiClicks.Add(text); }

        // For GUI.Button / GUILayout.Button: records the text; true once after ClickGuiButton(text).
        internal static bool GuiButton(string text)
        {
            GuiLabels.Add(text);
            // Remove takes out one queued click for that text. If two buttons with the same text
            // are drawn in one OnGUI pass, only the first one drawn reports the click. Unlike
            // Unity, no mouse position or button rectangle is checked: the text alone decides.
            return guiClicks.Remove(text);
        }

        // Messages ------------------------------------------------------------------------------

        // The instance method of that name and parameter count, public or private, of the type or
        // its nearest base that has one.
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            MethodInfo found;
            if (methodCache.TryGetValue((type, name, parameterCount), out found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
            methodCache[(type, name, parameterCount)] = found;
            return found;
        }

        // Calls the message if the behaviour has it (with the value when it takes one); an
        // exception is logged, as Unity does, and a returned IEnumerator runs as a coroutine.
        internal static bool Send(MonoBehaviour mb, string message, object value, bool withValue)
        {
            MethodInfo m = withValue ? FindMethod(mb.GetType(), message, 1) : null;
            object[] args = m != null ? new object[] { value } : null;
            if (m == null)
                m = FindMethod(mb.GetType(), message, 0);
            if (m == null)
                return false;
            try
            {
                IEnumerator routine = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null) as IEnumerator;
                if (routine != null)
                    mb.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal static void SendToObject(GameObject go, string message)
        {
            if (suspended > 0 || !go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.awoken && !mb.destroyed)
                    Send(mb, message, null, false);
            }
        }

        internal static void ParentChanged(Transform t, Transform oldParent)
        {
            RefreshTree(t.gameObject);
            SendToTree(t, "OnTransformParentChanged");
            if (oldParent != null)
                SendToObject(oldParent.gameObject, "OnTransformChildrenChanged");
            if (t.parent != null)
                SendToObject(t.parent.gameObject, "OnTransformChildrenChanged");
        }

        static void SendToTree(Transform t, string message)
        {
            SendToObject(t.gameObject, message);
            foreach (Transform child in t.children.ToArray())
                SendToTree(child, message);
        }

        // Activation ----------------------------------------------------------------------------

        // Brings the behaviour's messages up to date with its object's activity and its enabled
        // flag: Awake the first time the object is active, then OnEnable / OnDisable on change.
        // Deactivating the object stops its coroutines.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (suspended > 0 || mb.destroyed)
                return;
            bool active = mb.gameObject.activeInHierarchy;
            if (!active)
                Coroutine.Stop(mb, null);
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake", null, false);
                if (mb.destroyed)
                    return;
                active = mb.gameObject.activeInHierarchy;
            }
            bool on = active && mb.enabled;
            if (on != mb.onEnableSent)
            {
                mb.onEnableSent = on;
                Send(mb, on ? "OnEnable" : "OnDisable", null, false);
            }
        }

        static void RefreshObject(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour)
                    Refresh((MonoBehaviour)c);
        }

        internal static void RefreshTree(GameObject go)
        {
            if (suspended > 0 || go.destroyed)
                return;
            RefreshObject(go);
            foreach (Transform child in go.transform.children.ToArray())
                RefreshTree(child.gameObject);
        }

        // Destruction ---------------------------------------------------------------------------

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null && !destroyQueue.Contains(obj))
                destroyQueue.Add(obj);
        }

        // A GameObject goes with its children: OnDisable, then OnDestroy, to the whole tree, then it
        // leaves its parent. A component leaves its object. Another object is only marked.
        internal static void DestroyNow(Object obj)
        {
            if (obj == null || obj.destroying)
                return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            obj.destroying = true;
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            List<Component> ending = new List<Component>();
            if (go != null)
                CollectTree(go, ending);
            else if (component != null)
                ending.Add(component);
            foreach (Component c in ending)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.onEnableSent)
                {
                    mb.onEnableSent = false;
                    Send(mb, "OnDisable", null, false);
                }
            }
            foreach (Component c in ending)
                if (c is MonoBehaviour && ((MonoBehaviour)c).awoken)
                    Send((MonoBehaviour)c, "OnDestroy", null, false);
            foreach (Component c in ending)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour)
                {
                    Coroutine.Stop((MonoBehaviour)c, null);
                    behaviours.Remove((MonoBehaviour)c);
                }
                if (c is Transform)
                {
                    c.gameObject.destroyed = true;
                    objects.Remove(c.gameObject);
                }
            }
            obj.destroyed = true;
            Transform parent = (object)go != null ? go.transform.parent : null;
            if (parent != null)
            {
                parent.children.Remove(go.transform);
                SendToObject(parent.gameObject, "OnTransformChildrenChanged");
            }
        }

        static void CollectTree(GameObject go, List<Component> ending)
        {
            go.destroying = true;
            foreach (Component c in go.components)
                c.destroying = true;
            ending.AddRange(go.components);
            foreach (Transform child in go.transform.children)
                CollectTree(child.gameObject, ending);
        }
    }
}
