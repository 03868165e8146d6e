// Stand-in for the Unity engine: the frame loop that the example and the tests call to do the
// engine's part, and the static engine services (Time, Input, Screen, Application, Debug,
// Resources).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// One frame: time moves on; every active and enabled behaviour gets Start once, then Update;
    /// coroutines resume; dirty graphics are rebuilt; that frame's destroys happen.
    /// </summary>
    public static class EngineLoop
    {
        public const float DefaultDeltaTime = 1f / 60f;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<UI.Graphic> s_DirtyGraphics = new List<UI.Graphic>();
        static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static int s_FrameCount;

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static IEnumerable<GameObject> LiveObjects() { return s_Objects.ToArray(); }
        internal static void AddCoroutine(Coroutine co) { s_Coroutines.Add(co); }
        internal static void MarkDirty(UI.Graphic g) { if (!s_DirtyGraphics.Contains(g)) s_DirtyGraphics.Add(g); }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in s_Coroutines)
                if (co.m_Owner == owner) co.m_Done = true;
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        /// <summary>
        /// Presses a key for the next frame: Input.GetKeyDown gives true during exactly that frame.
        /// </summary>
        public static void PressKey(KeyCode key) { s_PendingKeys.Add(key); }

        /// <summary>
        /// Sends OnApplicationPause(paused) to every active behaviour, as a pause or a resume does.
        /// </summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var b in ActiveBehaviours())
                if (b.isActiveAndEnabled) Messages.Invoke(b, "OnApplicationPause", paused, true);
        }

        static List<Behaviour> ActiveBehaviours()
        {
            var list = new List<Behaviour>();
            foreach (var go in s_Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.m_Components.ToArray())
                    if (c is Behaviour b && !b.m_Destroyed) list.Add(b);
            }
            return list;
        }

        public static void Step(float deltaTime = DefaultDeltaTime)
        {
            s_FrameCount++;
            s_DeltaTime = deltaTime;
            s_UnscaledDeltaTime = deltaTime;
            s_Time += deltaTime;
            s_UnscaledTime += deltaTime;
            s_KeysDown.Clear();
            s_KeysDown.UnionWith(s_PendingKeys);
            s_PendingKeys.Clear();

            foreach (var b in ActiveBehaviours())
            {
                if (!b.isActiveAndEnabled) continue;
                if (!b.m_Started)
                {
                    b.m_Started = true;
                    Messages.Invoke(b, "Start");
                    if (!b.isActiveAndEnabled) continue;
                }
                Messages.Invoke(b, "Update");
            }

            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy) { co.m_Done = true; continue; }
                if (co.Ready(s_FrameCount, s_Time)) co.Step();
            }
            s_Coroutines.RemoveAll(co => co.m_Done);

            var dirty = s_DirtyGraphics.ToArray();
            s_DirtyGraphics.Clear();
            foreach (var g in dirty)
            {
                if (g.m_Destroyed || !g.isActiveAndEnabled) continue;
                try
                {
                    g.Rebuild();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            var destroys = s_PendingDestroy.ToArray();
            s_PendingDestroy.Clear();
            foreach (var obj in destroys) DestroyNow(obj);
            s_KeysDown.Clear();
        }

        /// <summary>
        /// Runs frames of deltaTime until seconds of game time have passed.
        /// </summary>
        public static void Run(float seconds, float deltaTime = DefaultDeltaTime)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < frames; i++) Step(deltaTime);
        }

        public static void Frames(int count, float deltaTime = DefaultDeltaTime)
        {
            for (int i = 0; i < count; i++) Step(deltaTime);
        }

        /// <summary>
        /// Runs frames until condition holds; false when maxFrames pass first.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 1000, float deltaTime = DefaultDeltaTime)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step(deltaTime);
            }
            return condition();
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                var t = go.m_Transform;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
                DestroyTree(go);
            }
            else if (obj is Transform) { }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.m_Transform.m_Children.ToArray())
                DestroyTree(child.gameObject);
            foreach (var c in go.m_Components.ToArray())
                DestroyComponent(c);
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is Behaviour b && b.m_EnabledDelivered)
            {
                b.m_EnabledDelivered = false;
                Messages.Invoke(b, "OnDisable");
            }
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            if (c.m_Awoken) Messages.Invoke(c, "OnDestroy");
            c.m_Destroyed = true;
        }

        /// <summary>
        /// Destroys every object at once and sets time, input, screen and application back to
        /// their start, so that each test begins with an empty scene.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in s_Objects.ToArray())
                if (go.m_Transform.m_Parent == null) DestroyNow(go);
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_DirtyGraphics.Clear();
            s_PendingKeys.Clear();
            s_KeysDown.Clear();
            s_Time = s_UnscaledTime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0;
            s_FrameCount = 0;
            Input.touchCount = 0;
            Screen.width = 1080;
            Screen.height = 1920;
            Screen.safeArea = new Rect(0, 0, 1080, 1920);
            Application.isEditor = false;
            RenderTexture.active = null;
            RenderTexture.made.Clear();
        }
    }

    public static class Time
    {
        /// <summary>
        /// No timeScale exists here, so time and unscaledTime always advance by the same steps,
        /// unlike Unity, where Time.timeScale scales time and deltaTime.
        /// </summary>
        public static float time { get { return (float)EngineLoop.s_Time; } }
        public static float deltaTime { get { return EngineLoop.s_DeltaTime; } }
        public static float unscaledTime { get { return (float)EngineLoop.s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return EngineLoop.s_UnscaledDeltaTime; } }
        /// <summary>
        /// Always 0.02 and read-only here; in Unity fixedDeltaTime can be set, with 0.02 as its
        /// default.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static int frameCount { get { return EngineLoop.s_FrameCount; } }
    }

    /// <summary>
    /// Only these few keys exist here, with Unity's values; Unity defines many more.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return EngineLoop.s_KeysDown.Contains(key); }

        /// <summary>
        /// Settable here, so a scene can stand for fingers on the screen.
        /// </summary>
        public static int touchCount { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here so a scene can pick its screen size; Unity's Screen.width, height and
        /// safeArea are read-only.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static Rect safeArea { get; set; } = new Rect(0, 0, 1080, 1920);
    }

    public static class Application
    {
        /// <summary>
        /// Always true here; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Settable here; Unity's Application.isEditor is read-only.
        /// </summary>
        public static bool isEditor { get; set; }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void Log(string message, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Debug
    {
        static void Write(LogType type, string message, string stackTrace = "")
        {
            Console.Error.WriteLine("[" + type + "] " + message + (string.IsNullOrEmpty(stackTrace) ? "" : "\n" + stackTrace));
            Application.Log(message, stackTrace, type);
        }

        public static void Log(object message) { Write(LogType.Log, message?.ToString()); }
        public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString()); }
        public static void LogError(object message) { Write(LogType.Error, message?.ToString()); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }
    }

    public static class Resources
    {
        /// <summary>
        /// Does nothing and returns void here; Unity's version unloads assets that are no longer
        /// referenced and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }
}
