// Stands in for Unity's Component, Behaviour and MonoBehaviour: the life cycle messages and coroutines.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _go;

        public GameObject gameObject => _go;
        public Transform transform => _go?.transform;
        public T GetComponent<T>() => _go.GetComponent<T>();
        public Component GetComponent(Type type) => _go.GetComponent(type);
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public void SendMessage(string methodName, object value = null) => _go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) { return; }
                _enabled = value;
                if (this is MonoBehaviour mb) { Life.EnabledChanged(mb); }
            }
        }

        public bool isActiveAndEnabled => _enabled && _go is not null && _go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken, _onEnabled, _started;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Life.Find(GetType(), methodName, 0);
            if (m is null)
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
                return null;
            }
            return Coroutine.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(Coroutine routine) => routine?.Stop();

        public void StopCoroutine(string methodName)
        {
            foreach (var c in EngineHost.s_coroutines.ToArray())
            {
                if (c._owner == this && c._method == methodName) { c.Stop(); }
            }
        }

        public void StopAllCoroutines() => Coroutine.StopAll(this);
    }

    // Finds and calls the engine messages (Awake, OnEnable, Start, Update, ...) by name, private ones too.
    internal static class Life
    {
        static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> s_cache = new();

        internal static MethodInfo Find(Type type, string name, int args)
        {
            return s_cache.GetOrAdd((type, name, args), k =>
            {
                for (var t = k.Item1; t is not null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == k.Item2 && m.GetParameters().Length == k.Item3 && !m.IsGenericMethodDefinition) { return m; }
                    }
                }
                return null;
            });
        }

        internal static bool Has(MonoBehaviour mb, string name) => Find(mb.GetType(), name, 0) is not null;

        // Calls a message; an exception is logged and the loop goes on, as in Unity.
        internal static bool Call(MonoBehaviour mb, string name, params object[] args)
        {
            var m = Find(mb.GetType(), name, args.Length);
            if (m is null) { return false; }
            try
            {
                var r = m.Invoke(mb, args);
                // Any message that returns an IEnumerator runs as a coroutine here, Awake,
                // OnEnable and Update included, while Unity lets only some messages, such as
                // Start, be coroutines.
                if (r is IEnumerator e && mb._go.activeInHierarchy) { mb.StartCoroutine(e); }
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException t && t.InnerException is not null ? t.InnerException : e);
            }
            return true;
        }

        internal static bool Send(MonoBehaviour mb, string name, object value)
        {
            return value is not null && Find(mb.GetType(), name, 1) is not null ? Call(mb, name, value) : Call(mb, name);
        }

        // A component whose object is (now) active: Awake once, then OnEnable if enabled.
        internal static void Activate(GameObject go, Component c)
        {
            if (c is not MonoBehaviour mb || mb._dead || !go.activeInHierarchy) { return; }
            if (!mb._awoken)
            {
                mb._awoken = true;
                Call(mb, "Awake");
            }
            if (mb._enabled && !mb._onEnabled && !mb._dead && go.activeInHierarchy)
            {
                mb._onEnabled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Deactivate(MonoBehaviour mb)
        {
            if (!mb._onEnabled) { return; }
            mb._onEnabled = false;
            Call(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb._go.activeInHierarchy) { return; }
            if (mb._enabled) { Activate(mb._go, mb); } else { Deactivate(mb); }
        }

        // After SetActive or a new parent: wake or put to sleep the subtree whose state changed.
        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) { return; }
            Walk(go, now, true);
        }

        // The first object is walked whatever its own flag (SetActive(false) has just cleared it).
        internal static void Walk(GameObject go, bool activate, bool first)
        {
            if ((!go._activeSelf && !first) || go._dead) { return; }
            foreach (var c in go._components.ToArray())
            {
                if (c is not MonoBehaviour mb) { continue; }
                if (activate) { Activate(go, mb); }
                else
                {
                    Deactivate(mb);
                    Coroutine.StopAll(mb);
                }
            }
            foreach (var ch in go.transform._children.ToArray()) { Walk(ch._go, activate, false); }
        }
    }
}
