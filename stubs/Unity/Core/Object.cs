// Stands in for UnityEngine.Object and GameObject: identity, names, fake null, Destroy, Instantiate, activation.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal readonly int _id = System.Threading.Interlocked.Increment(ref s_nextId);
        internal bool _dead;
        internal string _name = "";

        public string name
        {
            get => this is Component c && c._go is not null ? c._go._name : _name;
            set
            {
                if (this is Component c && c._go is not null) { c._go._name = value; } else { _name = value; }
            }
        }

        public override string ToString() => this ? $"{name} ({GetType().FullName})" : "null";
        public override bool Equals(object other) => other is Object o ? this == o : other is null && !this;
        public override int GetHashCode() => _id;

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a._dead, bn = b is null || b._dead;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o is not null && !o._dead;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!obj) { return; }
            EngineHost.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // One scene only: nothing is unloaded, so every object already survives.
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (!original) { throw new ArgumentException("The Object you want to instantiate is null."); }
            return (T)Cloner.Clone(original, parent);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        // A loaded prefab (asset): never active in the scene, never woken; its clones are.
        internal bool _asset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            _name = name;
            // Every object here gets a RectTransform, where Unity gives a new GameObject a plain
            // Transform. A RectTransform is also a Transform, so transform works for both.
            var rt = new RectTransform();
            rt._go = this;
            _components.Add(rt);
            EngineHost.Register(this);
        }

        public Transform transform => (Transform)_components[0];
        public GameObject gameObject => this;
        internal RectTransform Rt => (RectTransform)_components[0];
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t is not null; t = t._parent)
                {
                    var g = t._go;
                    if (!g._activeSelf || g._asset || g._dead) { return false; }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object ignores the call in this stub; Unity throws a
            // MissingReferenceException.
            if (_activeSelf == value || _dead) { return; }
            bool was = activeInHierarchy;
            _activeSelf = value;
            Life.HierarchyChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var c = AddSilently(componentType);
            if (c is MonoBehaviour && activeInHierarchy) { Life.Activate(this, c); }
            return c;
        }

        // Adds a component (and those it requires) without waking it: the caller fills it first.
        internal Component AddSilently(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) is null) { AddSilently(req.m_Type0); }
            }
            if (type == typeof(RectTransform) || type == typeof(Transform)) { return transform; }
            var c = (Component)Activator.CreateInstance(type, true);
            c._go = this;
            _components.Add(c);
            if (c is MonoBehaviour mb) { EngineHost.Register(mb); }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components)
            {
                if (c is T t && !c._dead) { return t; }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in _components)
            {
                if (type.IsInstanceOfType(c) && !c._dead) { return c; }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in _components)
            {
                if (c is T t && !c._dead) { list.Add(t); }
            }
            return list.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        public void SendMessage(string methodName, object value)
        {
            bool any = false;
            foreach (var c in _components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb._dead) { any |= Life.Send(mb, methodName, value); }
            }
            if (!any) { Debug.LogError($"SendMessage {methodName} has no receiver!"); }
        }

        // Active objects only, by name or by a path of names ("Canvas/MainUIs", "/Root").
        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split('/');
            foreach (var g in EngineHost.Objects())
            {
                if (!g.activeInHierarchy) { continue; }
                var t = g.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t is not null && t._go._name == parts[i]) { t = t._parent; i--; }
                if (i < 0 && (!name.StartsWith("/") || t is null)) { return g; }
            }
            return null;
        }
    }
}
