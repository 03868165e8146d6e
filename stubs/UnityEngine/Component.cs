// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour and coroutines, and the
// look-up of message methods (Awake, Start, Update, OnEnable...) by name, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's component classes: message methods such as Awake, Start, OnEnable and
    /// OnDisable are found by name through reflection on the component's type and its base types,
    /// then called with their exceptions logged, and a coroutine runs to its first yield when
    /// started and is then resumed by the frame loop.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject != null ? m_GameObject.m_Transform : null; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

        internal override string GetName() { return m_GameObject != null ? m_GameObject.name : base.GetName(); }
        internal override void SetName(string value)
        {
            if (m_GameObject != null) m_GameObject.name = value;
            else base.SetName(value);
        }

        internal void EnsureAwake()
        {
            if (m_Awoken) return;
            m_Awoken = true;
            Messages.Invoke(this, "Awake");
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }

        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        internal bool m_Enabled = true;
        internal bool m_EnabledDelivered;
        internal bool m_Started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null && m_Awoken) UpdateEnabledState();
            }
        }

        public bool isActiveAndEnabled { get { return !m_Destroyed && m_EnabledDelivered; } }

        /// <summary>
        /// Sends OnEnable or OnDisable when the enabled-and-active state has changed.
        /// </summary>
        internal void UpdateEnabledState()
        {
            bool should = m_Enabled && !m_Destroyed && m_GameObject.activeInHierarchy;
            if (should == m_EnabledDelivered) return;
            m_EnabledDelivered = should;
            Messages.Invoke(this, should ? "OnEnable" : "OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineLoop.AddCoroutine(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.m_Done = true;
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>
    /// Runs to its first yield when started; `yield return null` resumes in the next frame and
    /// WaitForSeconds after that much game time.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        readonly IEnumerator m_Routine;
        internal bool m_Done;
        int m_ResumeFrame;
        double m_ResumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
        }

        internal bool Ready(int frame, double time)
        {
            return frame >= m_ResumeFrame && time >= m_ResumeTime - 1e-6;
        }

        internal void Step()
        {
            if (m_Done) return;
            try
            {
                if (!m_Routine.MoveNext())
                {
                    m_Done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                m_Done = true;
                Debug.LogException(e);
                return;
            }
            m_ResumeFrame = Time.frameCount + 1;
            m_ResumeTime = 0;
            // Only WaitForSeconds delays the resume here; any other yielded value, a nested
            // Coroutine included, resumes on the next frame, unlike Unity, where yielding a
            // Coroutine waits until that coroutine finishes.
            if (m_Routine.Current is WaitForSeconds wait)
                m_ResumeTime = EngineLoop.s_Time + wait.m_Seconds;
        }
    }

    /// <summary>
    /// Finds message methods by name on a component's type or its base types, whatever their
    /// access, and calls them; what they throw is logged, as in the engine.
    /// </summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Find(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                    // An override stands for its base declaration, which is called through it.
                    if (list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition() && x.GetParameters().Length == m.GetParameters().Length)) continue;
                    list.Add(m);
                }
            }
            found = list.ToArray();
            s_Cache[(type, name)] = found;
            return found;
        }

        /// <summary>
        /// Calls the method with no argument, or with the value when it takes one.
        /// </summary>
        internal static bool Invoke(object target, string name, object value = null, bool hasValue = false)
        {
            var methods = Find(target.GetType(), name);
            if (methods.Length == 0) return false;
            MethodInfo pick = null;
            foreach (var m in methods)
            {
                int n = m.GetParameters().Length;
                if (hasValue ? n == 1 : n == 0) { pick = m; break; }
            }
            if (pick == null) pick = methods[0];
            var args = pick.GetParameters().Length == 1 ? new object[] { value } : new object[0];
            try
            {
                pick.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        /// <summary>
        /// Sends to the awake components of the active objects from t down.
        /// </summary>
        internal static void SendToSubtree(Transform t, string name)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (var c in t.gameObject.m_Components.ToArray())
                if (!c.m_Destroyed && c.m_Awoken) Invoke(c, name);
            foreach (var child in t.m_Children.ToArray())
                SendToSubtree(child, name);
        }

        internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                if (Invoke(c, name, value, hasValue)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }
}
