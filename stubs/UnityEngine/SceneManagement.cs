// Stand-in for UnityEngine.SceneManagement (engine, not rebuilt): scenes are built by the host (EngineHost.RegisterScene) and loaded/unloaded on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    [Flags] public enum LocalPhysicsMode { None = 0, Physics2D = 1, Physics3D = 2 }
    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }
    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode; public LocalPhysicsMode localPhysicsMode;
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; localPhysicsMode = LocalPhysicsMode.None; }
        public LoadSceneParameters(LoadSceneMode mode, LocalPhysicsMode physicsMode) { loadSceneMode = mode; localPhysicsMode = physicsMode; }
    }

    internal sealed class SceneData
    {
        static int _nextHandle;
        public readonly int handle = ++_nextHandle;
        public string name, path; public int buildIndex = -1; public bool isLoaded, unloading, gone;
        public bool Is(string n) => n != null && (n == name || n == path || System.IO.Path.GetFileNameWithoutExtension(n) == name);
        /// <summary>
        /// The scene path comes from the registered name. A bare name such as "Level1" becomes
        /// "Assets/Scenes/Level1.unity", while Unity takes the path from the project's build
        /// settings.
        /// </summary>
        public static string PathOf(string n) => n.Contains('/') || n.EndsWith(".unity") ? n : "Assets/Scenes/" + n + ".unity";
        public static string NameOf(string n) => System.IO.Path.GetFileNameWithoutExtension(n);
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData _d;
        internal Scene(SceneData d) { _d = d; }
        public int handle => _d?.handle ?? 0;
        public string name { get => _d?.name; set { if (_d != null) _d.name = value; } }
        public string path => _d?.path ?? "";
        public int buildIndex => _d?.buildIndex ?? -1;
        public bool isLoaded => _d != null && _d.isLoaded;
        public bool isDirty => false;
        public bool IsValid() => _d != null && !_d.gone;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects()
        {
            var d = _d; if (d == null) return new GameObject[0];
            return EngineHost._objects.Where(g => !g._destroyed && g._transform._parent == null && !g._asset && g._scene == d).ToArray();
        }
        public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene o) => handle == o.handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> _registered = new List<(string, Action)>();
        static readonly List<SceneData> _loaded = new List<SceneData>();
        static SceneData _active, _ddol, _building;
        class Pending { public SceneData data; public Action build; public LoadSceneMode mode; public AsyncOperation op; public bool unload; }
        static readonly List<Pending> _pending = new List<Pending>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() => Clear();
        internal static void Clear()
        {
            _loaded.Clear(); _pending.Clear(); _building = null; _registered.Clear();
            _ddol = new SceneData { name = "DontDestroyOnLoad", path = "", isLoaded = true };
            _active = new SceneData { name = "", path = "", isLoaded = true };
            _loaded.Add(_active);
        }
        internal static void Register(string name, Action build)
        {
            int i = _registered.FindIndex(r => r.name == name);
            if (i >= 0) _registered[i] = (name, build); else _registered.Add((name, build));
        }
        internal static SceneData SceneForNew()
        {
            if (_building == null && (_active == null || !_active.isLoaded)) { _active = new SceneData { name = "", path = "", isLoaded = true }; _loaded.Add(_active); }
            return _building ?? _active;
        }
        internal static bool IsDeferred(SceneData d) => d != null && d == _building;
        internal static void MoveToDontDestroy(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.rootGO._scene = _ddol;
        }

        public static int sceneCount => _loaded.Count;
        public static int loadedSceneCount => _loaded.Count(s => s.isLoaded);
        public static int sceneCountInBuildSettings => _registered.Count;
        public static Scene GetActiveScene() => new Scene(_active);
        public static bool SetActiveScene(Scene scene)
        {
            if (scene._d == null || !scene._d.isLoaded) return false;
            var old = _active; _active = scene._d;
            if (old != _active) activeSceneChanged?.Invoke(new Scene(old), scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(_loaded[index]);
        public static Scene GetSceneByName(string name) => new Scene(_loaded.FirstOrDefault(s => s.Is(name)));
        public static Scene GetSceneByPath(string path) => new Scene(_loaded.FirstOrDefault(s => s.path == path));
        public static Scene GetSceneByBuildIndex(int index) => new Scene(_loaded.FirstOrDefault(s => s.buildIndex == index));
        public static Scene CreateScene(string name) => CreateScene(name, default);
        /// <summary>
        /// localPhysicsMode is ignored, so Unity's separate physics scene is never made. The new
        /// scene is added as loaded, with build index -1, and it does not become the active scene.
        /// </summary>
        public static Scene CreateScene(string name, CreateSceneParameters p) { var d = new SceneData { name = name, path = "", isLoaded = true }; _loaded.Add(d); return new Scene(d); }
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null || scene._d == null) return;
            if (go._transform._parent != null) { Debug.LogError("MoveGameObjectToScene: only root GameObjects can be moved"); return; }
            go._scene = scene._d;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(Find(sceneName), mode);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Queue(sceneBuildIndex, mode);
        /// <summary>
        /// The localPhysicsMode in these parameters is ignored, as in every LoadScene and
        /// LoadSceneAsync overload here; only loadSceneMode is used.
        /// </summary>
        public static Scene LoadScene(string sceneName, LoadSceneParameters p) => new Scene(Queue(Find(sceneName), p.loadSceneMode)?.data);
        public static Scene LoadScene(int sceneBuildIndex, LoadSceneParameters p) => new Scene(Queue(sceneBuildIndex, p.loadSceneMode)?.data);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(Find(sceneName), mode)?.op;
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Queue(sceneBuildIndex, mode)?.op;
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters p) => Queue(Find(sceneName), p.loadSceneMode)?.op;
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneParameters p) => Queue(sceneBuildIndex, p.loadSceneMode)?.op;
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        /// <summary>
        /// options is dropped, so UnloadAllEmbeddedSceneObjects makes no difference here.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);
        /// <summary>
        /// Unity refuses to unload the last loaded scene. This stub allows it: the active scene
        /// then becomes null until SceneForNew makes a fresh untitled one.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var d = scene._d;
            if (d == null || !_loaded.Contains(d) || d.unloading) { Debug.LogError($"Scene to unload is invalid"); return null; }
            d.unloading = true;
            var p = new Pending { data = d, unload = true, op = new AsyncOperation() };
            _pending.Add(p); return p.op;
        }
        [Obsolete] public static bool UnloadScene(string sceneName) { var d = GetSceneByName(sceneName)._d; if (d == null) return false; Unload(d); return true; }
        [Obsolete] public static bool UnloadScene(Scene scene) { if (scene._d == null) return false; Unload(scene._d); return true; }

        static int Find(string name)
        {
            int i = _registered.FindIndex(r => r.name == name || SceneData.PathOf(r.name) == name);
            if (i < 0) i = _registered.FindIndex(r => SceneData.NameOf(r.name) == SceneData.NameOf(name ?? ""));
            if (i < 0) Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            return i;
        }
        static Pending Queue(int index, LoadSceneMode mode)
        {
            if (index < 0 || index >= _registered.Count) { if (index >= 0) Debug.LogError($"Scene with build index {index} couldn't be loaded"); return null; }
            var p = new Pending { data = new SceneData { name = SceneData.NameOf(_registered[index].name), path = SceneData.PathOf(_registered[index].name), buildIndex = index }, build = _registered[index].build, mode = mode, op = new AsyncOperation() };
            _pending.Add(p); return p;
        }

        /// <summary>Called by the player loop at the start of each frame.</summary>
        internal static void ProcessPending()
        {
            foreach (var p in _pending.ToArray())
            {
                // Unity holds later scene operations behind one whose activation is held back.
                // Here each pending entry is handled on its own, so later loads and unloads still
                // complete while this one waits at 0.9.
                if (!p.unload && !p.op.allowSceneActivation) { p.op._progress = 0.9f; continue; }
                _pending.Remove(p);
                if (p.unload) { Unload(p.data); p.op.Complete(); continue; }
                if (p.mode == LoadSceneMode.Single) foreach (var s in _loaded.ToArray()) Unload(s);
                var prevBuilding = _building;
                _loaded.Add(p.data); _building = p.data;
                try { p.build?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
                _building = prevBuilding;
                p.data.isLoaded = true;
                if (p.mode == LoadSceneMode.Single || _active == null || !_loaded.Contains(_active)) { var old = _active; _active = p.data; activeSceneChanged?.Invoke(new Scene(old), new Scene(_active)); }
                if (p.mode == LoadSceneMode.Single) Time.LevelLoaded();
                foreach (var root in EngineHost._objects.Where(g => !g._destroyed && g._transform._parent == null).ToArray()) EngineHost.Refresh(root);
                p.op.Complete();
                sceneLoaded?.Invoke(new Scene(p.data), p.mode);
            }
        }
        static void Unload(SceneData d)
        {
            if (!_loaded.Contains(d)) return;
            foreach (var root in new Scene(d).GetRootGameObjects()) EngineHost.DestroyNow(root);
            _loaded.Remove(d); d.isLoaded = false; d.unloading = false; d.gone = true;
            if (_active == d) _active = _loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(d));
        }
    }
    public struct CreateSceneParameters { public LocalPhysicsMode localPhysicsMode; public CreateSceneParameters(LocalPhysicsMode m) { localPhysicsMode = m; } }
}
