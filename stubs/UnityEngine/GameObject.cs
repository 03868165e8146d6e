// Stand-in for the Unity engine: GameObject and its components' life cycle (Awake, OnEnable,
// OnDisable, OnDestroy), activation through the hierarchy, component look-up and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        bool m_ActiveSelf = true;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            AttachNew(m_Transform);
            EngineLoop.Register(this);
        }

        /// <summary>
        /// For the serializer's clones: no Transform yet and not registered.
        /// </summary>
        internal GameObject(string name, bool bare)
        {
            this.name = name;
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted, and null or empty is stored as Untagged. Unity throws for a
            // tag that is not defined in the project.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                var p = m_Transform != null ? m_Transform.m_Parent : null;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        internal void SetActiveSilently(bool value) { m_ActiveSelf = value; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            RefreshActiveState();
        }

        /// <summary>
        /// Brings every component in this subtree in line with its object's activeInHierarchy:
        /// Awake and OnEnable on the way up, OnDisable (and the end of its coroutines) on the way
        /// down.
        /// </summary>
        internal void RefreshActiveState()
        {
            if (m_Destroyed) return;
            bool active = activeInHierarchy;
            foreach (var c in m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                if (active)
                {
                    c.EnsureAwake();
                    if (c is Behaviour b) b.UpdateEnabledState();
                }
                else if (c is Behaviour b)
                {
                    b.UpdateEnabledState();
                    if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
            foreach (var child in m_Transform.m_Children.ToArray())
                child.gameObject.RefreshActiveState();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_Transform;
            if (componentType == typeof(RectTransform))
                return EnsureRectTransform();

            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in req.Types())
                {
                    if (t == typeof(RectTransform)) EnsureRectTransform();
                    else if (GetComponent(t) == null) AddComponent(t);
                }
            }

            var component = (Component)Activator.CreateInstance(componentType, true);
            AttachNew(component);
            Serializer.InitSerializedFields(component);
            if (activeInHierarchy)
            {
                component.EnsureAwake();
                if (component is Behaviour b) b.UpdateEnabledState();
            }
            return component;
        }

        internal void AttachNew(Component component)
        {
            component.m_GameObject = this;
            m_Components.Add(component);
        }

        RectTransform EnsureRectTransform()
        {
            if (m_Transform is RectTransform existing) return existing;
            var rt = new RectTransform();
            rt.m_GameObject = this;
            rt.TakeOver(m_Transform);
            int index = m_Components.IndexOf(m_Transform);
            m_Transform.m_Destroyed = true;
            m_Components[index] = rt;
            m_Transform = rt;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_Components)
                if (!c.m_Destroyed && c is T t) results.Add(t);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.m_Components)
                if (!c.m_Destroyed && c is T t) list.Add(t);
            foreach (var child in go.m_Transform.m_Children)
                CollectInChildren(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            // Parents that are inactive are searched as well. Unity's GetComponentInParent without
            // includeInactive returns only components on active objects.
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null && !(found is Object o && o.m_Destroyed)) return found;
            }
            return default(T);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Messages.Send(this, methodName, null, false, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Messages.Send(this, methodName, value, true, options);
        }
    }
}
