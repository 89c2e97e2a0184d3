// Stand-in of the Unity engine (not Unity): the frame loop, time, scenes and the application.
// The host (example program, tests) calls PlayerLoop.Step in a loop, as Unity's player would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal class Timer
        {
            public float due;
            public MonoBehaviour owner;
            public Action run;
        }

        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timer> timers = new List<Timer>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<string> sceneIndexes = new List<string>();
        static readonly List<(string name, bool additive)> pendingLoads = new List<(string, bool)>();
        internal static int transfersInFlight;

        /// <summary>(host) True while a WWW transfer is running: game time should then follow real time.</summary>
        public static bool transferring { get { return transfersInFlight > 0; } }

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>(host) What the host builds when the scene of that name loads.</summary>
        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build;
            SceneIndex(name);
        }

        /// <summary>(host) Takes an object out of the scene, as a prefab asset: no messages, not found.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
            {
                sceneObjects.Remove(t.gameObject);
            }
            go.isPrefab = true;
            return go;
        }

        /// <summary>(host) Destroys everything and starts time again from zero.</summary>
        public static void Reset()
        {
            foreach (var go in sceneObjects.ToArray()) DestroyNow(go);
            sceneObjects.Clear();
            pendingDestroys.Clear();
            coroutines.Clear();
            timers.Clear();
            pendingLoads.Clear();
            sceneBuilders.Clear();
            Time.time = Time.timeSinceLevelLoad = Time.realtimeSinceStartup = Time.deltaTime = 0f;
            Time.frameCount = 0;
            SceneState.active = new SceneManagement.Scene("", 0);
        }

        /// <summary>(host) Runs one frame of the given length.</summary>
        public static void Step(float seconds)
        {
            Time.frameCount++;
            Time.deltaTime = seconds;
            Time.time += seconds;
            Time.timeSinceLevelLoad += seconds;
            // Real time since startup advances by the step length rather than by the wall clock as
            // in Unity, so the host controls it like game time.
            Time.realtimeSinceStartup += seconds;

            foreach (var b in Behaviours())
            {
                if (!b.started && !b.destroyed && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            // Only Start, Update and OnGUI are sent each frame; Unity also sends FixedUpdate and
            // LateUpdate, which never run here.
            foreach (var b in Behaviours())
            {
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "Update");
            }
            foreach (var co in coroutines.ToArray())
            {
                if (co.frame != Time.frameCount) co.Advance();
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var t in timers.Where(t => t.due <= Time.time).OrderBy(t => t.due).ToArray())
            {
                timers.Remove(t);
                if (t.owner == null || !t.owner.destroyed) t.run();
            }
            GUI.BeginFrame();
            foreach (var b in Behaviours())
            {
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "OnGUI");
            }
            GUI.EndFrame();
            EndOfFrame();
        }

        internal static void EndOfFrame()
        {
            while (pendingDestroys.Count > 0)
            {
                var list = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            while (pendingLoads.Count > 0)
            {
                var load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                LoadNow(load.name, load.additive);
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return sceneObjects.ToArray().Where(go => go.activeInHierarchy).SelectMany(go => go.components.ToArray()).OfType<MonoBehaviour>();
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in go.components.ToArray()) DestroyComponent(c, active);
                go.destroyed = true;
                go.transform.SetParent(null, false);
                sceneObjects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    DestroyNow(c.gameObject);
                    return;
                }
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is Behaviour b && active && b.enabledValue && b.awoken) b.CallDisable();
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
            timers.RemoveAll(t => t.owner == c);
        }

        internal static int SceneIndex(string name)
        {
            int index = sceneIndexes.IndexOf(name);
            if (index < 0)
            {
                sceneIndexes.Add(name);
                index = sceneIndexes.Count - 1;
            }
            return index;
        }

        internal static AsyncOperation QueueLoad(string name, bool additive)
        {
            pendingLoads.Add((name, additive));
            return new AsyncOperation();
        }

        static void LoadNow(string name, bool additive)
        {
            if (!additive)
            {
                foreach (var go in sceneObjects.ToArray())
                {
                    if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
                }
                // The build index comes from the order in which names were first registered or
                // loaded, not from a build list as in Unity.
                SceneState.active = new SceneManagement.Scene(name, SceneIndex(name));
                Time.timeSinceLevelLoad = 0f;
            }
            Debug.Log("Scene loaded: " + name + (additive ? " (additive)" : ""));
            if (sceneBuilders.TryGetValue(name, out Action build)) build();
            else AssetBundle.BuildScene(name);
        }

        internal static bool Call(object target, string name, params object[] args)
        {
            var type = target.GetType();
            var key = (type, name, args.Length);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                    if (method == null && args.Length == 1)
                    {
                        method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
                    }
                }
                methods[key] = method;
            }
            if (method == null) return false;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, an exception in a message is logged and the frame goes on.
                Debug.LogException(e.InnerException);
                return true;
            }
            return true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// This class is empty here, whereas Unity's AsyncOperation reports isDone and progress.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
    }

    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer
    }

    public enum NetworkReachability
    {
        NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork
    }

    public enum LogType
    {
        Error, Assert, Warning, Log, Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Both values can be set by the host and have fixed defaults, whereas in Unity they are
        /// read-only and come from the device.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath
        {
            get
            {
                // The folder comes from an environment variable or a fixed home path and is
                // created on every read, whereas Unity builds it from the company and product
                // names.
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Game");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string loadedLevelName { get { return SceneState.active.name; } }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return PlayerLoop.QueueLoad(name, true);
        }

        internal static void Log(string condition, LogType type)
        {
            logMessageReceived?.Invoke(condition, "", type);
        }
    }

    static class SceneState
    {
        internal static SceneManagement.Scene active = new SceneManagement.Scene("", 0);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return UnityEngine.SceneState.active;
        }

        public static void LoadScene(string sceneName)
        {
            PlayerLoop.QueueLoad(sceneName, false);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return PlayerLoop.QueueLoad(sceneName, false);
        }
    }
}
