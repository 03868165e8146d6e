// Stand-in for the Unity engine: what its serializer does for a scene at run time. Serialized
// fields of new components get empty values, and Instantiate clones a hierarchy with its
// components' serialized fields. Also the attributes the project puts on its classes and fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }

        internal IEnumerable<Type> Types()
        {
            if (m_Type0 != null) yield return m_Type0;
            if (m_Type1 != null) yield return m_Type1;
        }
    }

    internal static class Serializer
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// The serialized fields of a type and its bases: public ones not marked NonSerialized,
        /// and those marked SerializeField.
        /// </summary>
        static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
                }
            }
            found = list.ToArray();
            s_Fields[type] = found;
            return found;
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t != typeof(string) && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>
        /// A null string becomes "", a null list, array or serializable object a new empty one,
        /// and serializable objects are filled in the same way, as the engine's serializer does.
        /// </summary>
        internal static void InitSerializedFields(object target, int depth = 0)
        {
            if (depth > MaxDepth) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                var ft = f.FieldType;
                var value = f.GetValue(target);
                if (ft == typeof(string))
                {
                    if (value == null) f.SetValue(target, "");
                }
                else if (ft.IsArray)
                {
                    if (value == null) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                }
                else if (IsList(ft))
                {
                    if (value == null) f.SetValue(target, Activator.CreateInstance(ft));
                }
                else if (IsSerializableClass(ft))
                {
                    if (value == null)
                    {
                        value = Activator.CreateInstance(ft, true);
                        f.SetValue(target, value);
                    }
                    InitSerializedFields(value, depth + 1);
                }
            }
        }

        internal static Object Instantiate(Object original)
        {
            // Unity's Instantiate also clones a component (by cloning its GameObject and returning
            // the matching component) and other objects such as ScriptableObjects. This stub
            // throws ArgumentException for anything but a GameObject.
            if (!(original is GameObject go)) throw new ArgumentException("Instantiate: only a GameObject is cloned here, not " + original);
            return CloneTree(go);
        }

        /// <summary>
        /// Clones the hierarchy with new component instances (their field initialisers run), then
        /// copies serialized fields, pointing references inside the hierarchy at the clones. The
        /// clone has no parent, keeps the original's active state and wakes up when active.
        /// </summary>
        static GameObject CloneTree(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var root = CloneObjects(original, null, map);
            root.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, map, 0);
                }
            }
            root.RefreshActiveState();
            return root;
        }

        static GameObject CloneObjects(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name, true);
            go.tag = original.tag;
            go.SetActiveSilently(original.activeSelf);
            map[original] = go;
            foreach (var c in original.m_Components)
            {
                if (c.m_Destroyed) continue;
                Component copy;
                if (c is Transform t)
                {
                    var nt = (Transform)Activator.CreateInstance(t.GetType(), true);
                    nt.m_GameObject = go;
                    nt.CopyLocalValues(t);
                    go.m_Transform = nt;
                    copy = nt;
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.m_GameObject = go;
                }
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            EngineLoop.Register(go);
            if (parent != null) parent.AttachChildSilently(go.m_Transform);
            foreach (var child in original.m_Transform.m_Children)
                CloneObjects(child.gameObject, go.m_Transform, map);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (var f in SerializedFields(from.GetType()))
            {
                // UnityEvent fields are skipped, so the clone keeps the fresh event made by its
                // own field initialiser. Unity copies the persistent listeners of such a field to
                // the clone.
                if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                if (!CloneValue(f.FieldType, f.GetValue(from), map, depth, out var value)) continue;
                f.SetValue(to, value);
            }
        }

        /// <summary>
        /// False when the engine would not serialize a value of this type, so the field keeps the
        /// clone's own value.
        /// </summary>
        static bool CloneValue(Type type, object value, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = null;
            if (typeof(Object).IsAssignableFrom(type))
            {
                var o = value as Object;
                result = o != null && map.TryGetValue(o, out var mapped) ? mapped : value;
                return true;
            }
            // A struct field is copied whole, including private fields that are not serialized.
            // Unity rebuilds a serializable struct from its serialized fields only, so the others
            // come out at their defaults.
            if (type.IsValueType || type == typeof(string))
            {
                result = value;
                return true;
            }
            if (type.IsArray)
            {
                if (value == null) return true;
                var src = (Array)value;
                var dst = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    if (!CloneValue(type.GetElementType(), src.GetValue(i), map, depth + 1, out var e)) return false;
                    dst.SetValue(e, i);
                }
                result = dst;
                return true;
            }
            if (IsList(type))
            {
                if (value == null) return true;
                var elementType = type.GetGenericArguments()[0];
                var dst = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    if (!CloneValue(elementType, item, map, depth + 1, out var e)) return false;
                    dst.Add(e);
                }
                result = dst;
                return true;
            }
            if (IsSerializableClass(type))
            {
                if (value == null) return true;
                var copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
