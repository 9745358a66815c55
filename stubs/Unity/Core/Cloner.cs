// Stands in for Unity's Instantiate: copies a GameObject tree with its components and serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            var src = original as GameObject ?? (original as Component)?._go;
            // Unity's Instantiate also copies other objects such as ScriptableObjects; this stub
            // throws for anything but a GameObject or component.
            if (src is null) { throw new ArgumentException("Only GameObjects and components can be instantiated here."); }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var copy = CopyTree(src, null, map, pairs);
            foreach (var (s, d) in pairs) { CopyFields(s, d, map, 0); }
            copy._name = src._name + "(Clone)";
            copy._activeSelf = false;
            copy.transform.SetParent(parent, false);
            copy.SetActive(src._activeSelf);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src._name) { _activeSelf = src._activeSelf };
            map[src] = g;
            Transform st = src.transform, dt = g.transform;
            map[st] = dt;
            dt._anchored = st._anchored; dt._z = st._z; dt._sizeDelta = st._sizeDelta; dt._pivot = st._pivot;
            dt._anchorMin = st._anchorMin; dt._anchorMax = st._anchorMax;
            dt._localRotation = st._localRotation; dt._localScale = st._localScale;
            if (parent is not null)
            {
                dt._parent = parent;
                parent._children.Add(dt);
            }
            foreach (var c in src._components)
            {
                if (c is Transform || c._dead) { continue; }
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n._go = g;
                g._components.Add(n);
                if (n is MonoBehaviour mb) { EngineHost.Register(mb); }
                if (c is Behaviour b) { ((Behaviour)n)._enabled = b._enabled; }
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in st._children) { CopyTree(ch._go, dt, map, pairs); }
            return g;
        }

        // Fields Unity serializes: public or [SerializeField], not [NonSerialized], static, readonly or const.
        internal static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (var t = type; t is not null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly) { yield return f; }
                }
            }
        }

        internal static bool IsEvent(Type t)
        {
            for (; t is not null; t = t.BaseType)
            {
                if (t.FullName == "UnityEngine.Events.UnityEventBase") { return true; }
            }
            return false;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in Serialized(src.GetType()))
            {
                // UnityEvent fields are skipped, so the clone keeps only what its constructor put
                // there, while Unity copies an event's persistent listeners to the clone.
                if (IsEvent(f.FieldType) || typeof(Delegate).IsAssignableFrom(f.FieldType)) { continue; }
                if (Copy(f.GetValue(src), f.FieldType, map, depth, out var v)) { f.SetValue(dst, v); }
            }
        }

        static bool Copy(object value, Type type, Dictionary<object, object> map, int depth, out object result)
        {
            result = value;
            // A null field stays null in the clone, where Unity's serializer gives a field of a
            // [Serializable] class type a new instance.
            if (value is null || value is string || value.GetType().IsValueType) { return true; }
            if (value is Object o)
            {
                result = map.TryGetValue(o, out var m) ? m : o;
                return true;
            }
            if (depth > 10) { return false; }
            if (value is Array a)
            {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    if (Copy(a.GetValue(i), null, map, depth + 1, out var e)) { n.SetValue(e, i); }
                }
                result = n;
                return true;
            }
            var vt = value.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(vt);
                foreach (var item in (IList)value)
                {
                    n.Add(Copy(item, null, map, depth + 1, out var e) ? e : null);
                }
                result = n;
                return true;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !IsEvent(vt) && !typeof(Delegate).IsAssignableFrom(vt))
            {
                var n = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is null
                    ? RuntimeHelpers.GetUninitializedObject(vt) : Activator.CreateInstance(vt, true);
                CopyFields(value, n, map, depth + 1);
                result = n;
                return true;
            }
            return false;
        }
    }
}
