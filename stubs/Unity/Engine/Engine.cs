// Stand-in for Unity's player loop and scene loading: the Engine driver (UnityStandIn), SceneManager and Scene.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityStandIn
{
    public interface IScreenItem
    {
        string ScreenText { get; }
    }

    public static class Engine
    {
        internal record Invocation(MonoBehaviour Owner, string Method, float At, int Frame);

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Routines = new List<Coroutine>();
        internal static readonly List<Invocation> Invokes = new List<Invocation>();
        internal static readonly List<UnityEngine.Object> PendingDestroy = new List<UnityEngine.Object>();
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        internal static readonly Dictionary<string, UnityEngine.Object> Loaded = new Dictionary<string, UnityEngine.Object>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static bool _inFrame;
        private static string _pendingScene;
        internal static int Mark;
        internal static string SceneName = "";
        internal static string DataFolder = Path.Combine(Path.GetTempPath(), "UnityStandIn");

        public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static DeviceType DeviceType { get; set; } = DeviceType.Desktop;
        public static string AppVersion { get; set; } = "1";
        public static string AppIdentifier { get; set; } = "com.ultimate.pelmerex.tv";
        public static bool QuitRequested { get; set; }
        public static TextWriter Log { get; set; } = Console.Out;

        public static void Reset(string dataFolder)
        {
            foreach (var g in Objects)
            {
                g._destroyed = true;
                foreach (var c in g._components) c._destroyed = true;
            }
            foreach (var o in Loaded.Values) o._destroyed = true;
            Objects.Clear();
            Behaviours.Clear();
            Routines.Clear();
            Invokes.Clear();
            PendingDestroy.Clear();
            Prefabs.Clear();
            Loaded.Clear();
            _scenes.Clear();
            _posted.Clear();
            _inFrame = false;
            _pendingScene = null;
            SceneName = "";
            QuitRequested = false;
            DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            PlayerPrefs.Load();
            Screen.Reset();
            Time.Reset();
            UnityEngine.Input.Reset();
        }

        public static void Post(Action action) => _posted.Enqueue(action);
        public static void RegisterScene(string name, Action build) => _scenes[name] = build;

        public static void RegisterPrefab(string resourcePath, GameObject prefab)
        {
            prefab._asset = true;
            prefab.transform.Link(null);
            prefab._activeSelf = true;
            Sync(prefab);
            Prefabs[resourcePath] = prefab;
        }

        public static IEnumerable<GameObject> SceneObjects() =>
            Objects.Where(g => !g._destroyed && !g._asset && g.transform.parent == null).ToList();

        public static void Step()
        {
            _inFrame = true;
            try
            {
                Time.Advance();
                UnityEngine.Input.BeginFrame();
                InControl.InputManager.BeginFrame();
                foreach (var b in Behaviours.ToArray())
                    if (b._on && !b._started && !b._destroyed)
                    {
                        b._started = true;
                        Call(b, "Start");
                    }
                while (_posted.TryDequeue(out var action)) Run(action);
                Each("Update");
                Mark++;
                RunRoutines(false);
                foreach (var i in Invokes.ToArray())
                {
                    if (i.Owner._destroyed) Invokes.Remove(i);
                    else if (Time.time >= i.At && Time.frameCount > i.Frame && Invokes.Remove(i)) Call(i.Owner, i.Method);
                }
                Each("LateUpdate");
                Mark++;
                RunRoutines(true);
                while (PendingDestroy.Count > 0)
                {
                    var list = PendingDestroy.ToArray();
                    PendingDestroy.Clear();
                    foreach (var o in list) DestroyNow(o);
                }
                Screen.Apply();
            }
            finally
            {
                _inFrame = false;
            }
            var scene = _pendingScene;
            _pendingScene = null;
            if (scene != null) LoadScene(scene);
        }

        private static void Each(string method)
        {
            foreach (var b in Behaviours.ToArray())
                if (b._on && b._started && !b._destroyed) Call(b, method);
        }

        private static void RunRoutines(bool endOfFrame)
        {
            foreach (var c in Routines.ToArray())
                if (!c._done && c.Ready(endOfFrame)) c.Step();
            Routines.RemoveAll(c => c._done);
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void LoadScene(string name)
        {
            if (!_scenes.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been registered.");
                return;
            }
            if (_inFrame)
            {
                _pendingScene = name;
                return;
            }
            foreach (var g in SceneObjects().Where(g => !g._dontDestroy)) DestroyNow(g);
            SceneName = name;
            Run(build);
        }

        internal static void Sync(GameObject root)
        {
            foreach (var g in root.Hierarchy())
                foreach (var b in g._components.OfType<Behaviour>().ToArray())
                    b.Sync();
        }

        internal static void Broadcast(string method, GameObject root = null)
        {
            foreach (var b in (root?.GetComponentsInChildren<MonoBehaviour>() ?? Behaviours.ToArray()))
                if (b._on && !b._destroyed) Call(b, method);
        }

        internal static void DestroyNow(UnityEngine.Object o)
        {
            if (o._destroyed) return;
            if (o is GameObject go)
            {
                var all = go.Hierarchy();
                foreach (var g in all) g._dying = true;
                foreach (var g in all) Sync(g);
                foreach (var b in all.SelectMany(g => g._components.OfType<Behaviour>()).ToArray())
                    if (b._awake) Call(b, "OnDestroy");
                go.transform.Link(null);
                foreach (var g in all)
                {
                    g._destroyed = true;
                    foreach (var c in g._components) c._destroyed = true;
                }
                Objects.RemoveAll(g => g._destroyed);
                Behaviours.RemoveAll(b => b._destroyed);
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (o is Component c)
            {
                if (c is Behaviour b)
                {
                    b._dying = true;
                    b.Sync();
                    if (b._awake) Call(b, "OnDestroy");
                }
                c._destroyed = true;
                c.gameObject._components.Remove(c);
                if (c is MonoBehaviour m) Behaviours.Remove(m);
            }
            else
            {
                o._destroyed = true;
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (_methods.TryGetValue((type, name, args), out var found)) return found;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition);
            return _methods[(type, name, args)] = found;
        }

        internal static void Call(object target, string method)
        {
            var m = FindMethod(target.GetType(), method, 0);
            if (m != null) Call(target, m, null);
        }

        internal static void Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => UnityStandIn.Engine.SceneName;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => UnityStandIn.Engine.LoadScene(sceneName);
        public static Scene GetActiveScene() => new Scene();
    }
}
