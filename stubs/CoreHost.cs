// Stand-in for Unity (the editor/player around the scripts): the Host hooks, Time, scenes, Debug, Application, Input,
// PlayerPrefs, JsonUtility and the project's settings file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityStandIn
{
    public static partial class Host
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene;
        internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        /// <summary>Every line that Debug wrote since the last Reset.</summary>
        public static List<string> Logs { get; } = new List<string>();
        /// <summary>True once Application.Quit was called.</summary>
        public static bool Quitted { get; internal set; }

        public static string DataPath { get => Application.persistentDataPath; set => Application.persistentDataPath = value; }

        public static void Reset()
        {
            // A component kept in a static (a singleton's instance) is gone too, as when Unity unloads its object.
            foreach (var go in World.objects.ToList()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            World.objects.Clear();
            World.pendingAwake.Clear();
            World.pendingDestroy.Clear();
            World.building = 0;
            Coroutines.running.Clear();
            Coroutines.invokes.Clear();
            scenes.Clear();
            pendingScene = null;
            pressed.Clear();
            down.Clear();
            Logs.Clear();
            Quitted = false;
            Time.Reset();
            SceneManager.Reset();
            Physics2D.Reset();
            PlayerPrefs.cache = null;
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn");
        }

        public static void Scene(string name, Action build) => scenes[name] = build;

        public static void Build(Action build)
        {
            World.building++;
            try { build(); }
            finally { World.building--; }
            if (World.building == 0) World.FlushAwake();
        }

        public static GameObject Prefab(string name) => new GameObject(name) { isAssetRoot = true };

        public static void Press(KeyCode key) => pressed.Add(key);

        public static void Run(float seconds)
        {
            double end = Time.realtimeSinceStartupAsDouble + seconds - 1e-6;
            while (Time.realtimeSinceStartupAsDouble < end && !Quitted) Frame();
        }

        public static void Frame(float seconds = 1 / 60f)
        {
            Time.BeginFrame(seconds);
            down = pressed;
            pressed = new HashSet<KeyCode>();

            // Start of the behaviours that have not started yet (new ones started by those, too).
            List<MonoBehaviour> toStart;
            while ((toStart = World.Behaviours().Where(b => !b.started && b.awoken && b.isActiveAndEnabled).ToList()).Count > 0)
                foreach (var b in toStart)
                    if (!b.started && b.isActiveAndEnabled) { b.started = true; Messages.Call(b, "Start", null); }

            while (Time.TakeFixedStep())
            {
                Each("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Coroutines.Resume(Phase.Fixed);
                Time.EndFixedStep();
            }
            Each("Update");
            Coroutines.Resume(Phase.Update);
            Coroutines.RunInvokes();
            Each("LateUpdate");
            Coroutines.Resume(Phase.EndOfFrame);

            foreach (var obj in World.pendingDestroy.ToList()) World.DestroyNow(obj);
            World.pendingDestroy.Clear();
            if (pendingScene != null) LoadPendingScene();
        }

        static void Each(string message)
        {
            foreach (var b in World.Behaviours())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Messages.Call(b, message, null);
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (var go in World.Live().Where(g => g.transform.parent == null && !g.dontDestroy).ToList()) World.DestroyNow(go);
            SceneManager.SetActive(name);
            // An unregistered scene still becomes active, and empty, after this warning, where
            // Unity logs an error and keeps the current scene.
            if (!scenes.TryGetValue(name, out var build)) Debug.LogWarning("Scene '" + name + "' has nothing registered to build");
            Build(build ?? (() => { }));
            SceneManager.RaiseLoaded();
        }

        // The project's settings file (src/ProjectSettings.json, copied beside the program).
        static JsonElement? settings;
        internal static JsonElement Settings
        {
            get
            {
                if (settings == null)
                {
                    string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings.json");
                    settings = JsonDocument.Parse(File.ReadAllText(path)).RootElement;
                }
                return settings.Value;
            }
        }
    }
}

namespace UnityEngine
{
    public static class Time
    {
        static float frameDelta, scale = 1, accumulator;
        static bool inFixed;
        static double scaledTime, realTime, fixedTime;
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get => scale; set => scale = value; }
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta * scale;
        public static float unscaledDeltaTime => frameDelta;
        public static float time => (float)(inFixed ? fixedTime : scaledTime);
        public static float realtimeSinceStartup => (float)realTime;
        internal static double timeAsDouble => inFixed ? fixedTime : scaledTime;
        internal static double realtimeSinceStartupAsDouble => realTime;

        internal static void Reset()
        {
            frameDelta = 0; scale = 1; accumulator = 0; inFixed = false;
            scaledTime = realTime = fixedTime = 0; frameCount = 0; fixedDeltaTime = 0.02f;
        }
        internal static void BeginFrame(float seconds)
        {
            frameCount++;
            frameDelta = seconds;
            // Real time grows only by the seconds each frame is given, not by the wall clock as in
            // Unity.
            realTime += seconds;
            scaledTime += seconds * scale;
            // There is no cap like Unity's maximumDeltaTime: one frame of 1 s at scale 1 runs 50
            // fixed steps of 0.02 s.
            accumulator += seconds * scale;
        }
        internal static bool TakeFixedStep()
        {
            if (accumulator < fixedDeltaTime - 1e-6f) return false;
            accumulator -= fixedDeltaTime;
            fixedTime += fixedDeltaTime;
            inFixed = true;
            return true;
        }
        internal static void EndFixedStep() => inFixed = false;
    }

    public static class Debug
    {
        static void Write(string kind, object message)
        {
            string line = kind + message;
            UnityStandIn.Host.Logs.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        /// <summary>
        /// Draws nothing; Unity shows the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn");
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            internal set => dataPath = value;
        }
        /// <summary>
        /// This only sets Quitted: frames can still run and only Run stops on it, while Unity's
        /// player would close.
        /// </summary>
        public static void Quit() => UnityStandIn.Host.Quitted = true;
    }

    public enum KeyCode { None, P = 112, U = 117 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => UnityStandIn.Host.down.Contains(key);
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, float> cache;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, float> Values => cache ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, float>>(File.ReadAllText(FilePath))
            : new Dictionary<string, float>();
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            // Each SetFloat writes the file at once, where Unity keeps values in memory until Save
            // or quitting.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) =>
            UnityStandIn.Host.Settings.GetProperty("layers").TryGetProperty(layerName, out var n) ? n.GetInt32() : -1;
        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active;
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset()
        {
            sceneLoaded = null;
            active = new Scene { name = "", buildIndex = -1 };
        }
        static string[] BuildList => UnityStandIn.Host.Settings.GetProperty("scenes").EnumerateArray().Select(e => e.GetString()).ToArray();
        internal static void SetActive(string name) => active = new Scene { name = name, buildIndex = Array.IndexOf(BuildList, name) };
        // Each handler on its own: an exception in one is logged, as Unity does, and the others still hear the load.
        internal static void RaiseLoaded()
        {
            foreach (var handler in sceneLoaded?.GetInvocationList() ?? Array.Empty<Delegate>())
                try { ((Events.UnityAction<Scene, LoadSceneMode>)handler)(active, LoadSceneMode.Single); }
                catch (Exception e) { Debug.LogException(e); }
        }

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => UnityStandIn.Host.pendingScene = sceneName;
        public static void LoadScene(int sceneBuildIndex) => UnityStandIn.Host.pendingScene = BuildList[sceneBuildIndex];
    }
}
