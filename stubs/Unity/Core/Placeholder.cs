/*
 * Stands in for Unity prefabs (not present here): a loaded prefab is a placeholder built from its component type.
 * It is ONE GameObject named after the file, carrying the component type that the requested type argument or the
 * file name names (simple name, case-insensitive: "Assets/BundleResources/UI/MainUIs.prefab" -> MainUIs).
 * Before anything wakes, each serialized field (public or [SerializeField]) of the game's components is filled:
 *   GameObject -> a child object named after the field; Transform/RectTransform -> that child's transform;
 *   a component type -> a child carrying that component (the game's own ones filled the same way, 8 deep, no cycles);
 *   Sprite, AudioClip, Texture -> blank; arrays and lists -> empty; a null string -> "".
 * Engine components' own fields (Text, Button, ScrollRect ...) are filled only where the view file says.
 *
 * View file: "<address>.view.json" beside the address (Resources.Load("x") -> "Assets/Resources/x.prefab.view.json").
 * One JSON object describing the root component; each key names a field (else a public settable property):
 *   1, "text", true        a plain value (an enum by number or by name);
 *   [x, y], [x, y, z]      a vector or colour;
 *   { ... }                the child object for that field, described the same way (its keys name the fields and
 *                          properties of the child's component: {"text": "Hi"} for a Text);
 *   [ {...}, {...} ]       an array/list of that length, one entry per element ({} = default; values for plain lists);
 *   "a/b" or "/A/B"        for an object field: the object at that path from the prefab root, or an active scene object.
 * Keys starting with "@" describe the object itself: "@active": false, "@pos": [x, y] (anchoredPosition),
 * "@size": [w, h] (sizeDelta), "@anchorMin", "@anchorMax", "@pivot": [x, y], "@scale": [x, y, z],
 * "@name": "n", "@parent": "path from the root" (moves the object under another one),
 * "@children": [{...}, ...] (plain child objects, named "<name>_<i>" unless "@name" says, e.g. for GetChild(0)),
 * "@add": "UnityEngine.UI.Image" (a component the object carries, e.g. for GetComponent on a GameObject field; on a
 * plain object it also takes the object's other keys as its fields: {"@add": "UnityEngine.UI.Text", "text": "Hi"}).
 * Example: {"CloseMode": 1, "_title": {"text": "Shop"}, "_items": [{}, {}, {"@active": false}]}
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal sealed class Placeholder
    {
        readonly GameObject _root;
        readonly List<Action> _late = new List<Action>();
        readonly Stack<Type> _path = new Stack<Type>();

        Placeholder(GameObject root) { _root = root; }

        // Builds the object inert (as an asset), then for a scene object puts it under parent and wakes it.
        internal static GameObject Build(Type type, string name, JsonElement? spec, bool asset, Transform parent = null)
        {
            var go = new GameObject(name) { _asset = true };
            var p = new Placeholder(go);
            Component c = null;
            if (type is not null)
            {
                c = go.AddSilently(type);
                p._path.Push(type);
            }
            p.Apply(go, c, spec);
            foreach (var a in p._late) { a(); }
            if (!asset)
            {
                bool active = go._activeSelf;
                go._activeSelf = false;
                go._asset = false;
                go.transform.SetParent(parent, false);
                go.SetActive(active);
            }
            return go;
        }

        static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;

        // An engine type by full name, else a game type (from the prefab's own component's assembly).
        Type Added(string name) => typeof(Object).Assembly.GetType(name) ?? (_path.Count > 0 ? _path.ToArray()[^1].Assembly.GetType(name) : null);

        void Apply(GameObject go, object target, JsonElement? spec)
        {
            // A component that "@add" puts on a plain object takes that object's keys as its fields.
            if (target is null && spec is { ValueKind: JsonValueKind.Object } a && a.TryGetProperty("@add", out var add) && Added(add.GetString()) is { } at)
            {
                target = go.AddSilently(at);
            }
            var names = new HashSet<string>();
            if (target is not null)
            {
                foreach (var f in Cloner.Serialized(target.GetType()))
                {
                    names.Add(f.Name);
                    if (spec is { ValueKind: JsonValueKind.Object } s && s.TryGetProperty(f.Name, out var e))
                    {
                        Set(go, f.FieldType, f.GetValue(target), v => f.SetValue(target, v), f.Name, e);
                    }
                    else if (!IsEngine(f.DeclaringType))
                    {
                        AutoFill(go, target, f);
                    }
                }
            }
            if (spec is not { ValueKind: JsonValueKind.Object } sp) { return; }
            foreach (var prop in sp.EnumerateObject())
            {
                if (prop.Name.StartsWith("@")) { Self(go, prop); continue; }
                if (names.Contains(prop.Name)) { continue; }
                var pi = target?.GetType().GetProperty(prop.Name, BindingFlags.Public | BindingFlags.Instance);
                if (pi is not null && pi.CanWrite)
                {
                    Set(go, pi.PropertyType, pi.CanRead ? pi.GetValue(target) : null, v => pi.SetValue(target, v), prop.Name, prop.Value);
                }
                else
                {
                    Debug.LogWarning($"View file: {target?.GetType().Name ?? go.name} has no field '{prop.Name}'");
                }
            }
        }

        void AutoFill(GameObject go, object target, FieldInfo f)
        {
            var t = f.FieldType;
            if (f.GetValue(target) is not null) { return; }
            if (t == typeof(string)) { f.SetValue(target, ""); }
            else if (t.IsArray) { f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0)); }
            else if (IsList(t) || Cloner.IsEvent(t)) { f.SetValue(target, Activator.CreateInstance(t)); }
            else if (typeof(Object).IsAssignableFrom(t)) { f.SetValue(target, Make(t, f.Name, go, null)); }
            else if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && _path.Count < 8)
            {
                var inst = Activator.CreateInstance(t, true);
                _path.Push(t);
                Apply(go, inst, null);
                _path.Pop();
                f.SetValue(target, inst);
            }
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        object Make(Type t, string name, GameObject owner, JsonElement? spec)
        {
            if (t == typeof(Sprite)) { return Sprite.Blank(name); }
            if (t == typeof(AudioClip)) { return new AudioClip { name = name }; }
            if (t == typeof(Texture) || t == typeof(Texture2D)) { return new Texture2D(4, 4) { name = name }; }
            if (t.IsAbstract || !(t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))) { return null; }
            if (!IsEngine(t) && (_path.Contains(t) || _path.Count >= 8)) { return null; }
            var child = new GameObject(name);
            child.transform.SetParent(owner.transform, false);
            if (t == typeof(GameObject) || typeof(Transform).IsAssignableFrom(t))
            {
                Apply(child, null, spec);
                return t == typeof(GameObject) ? child : child.transform;
            }
            var c = child.AddSilently(t);
            _path.Push(t);
            Apply(child, c, spec);
            _path.Pop();
            return c;
        }

        void Set(GameObject go, Type type, object current, Action<object> set, string name, JsonElement v)
        {
            bool isObj = typeof(Object).IsAssignableFrom(type);
            if (v.ValueKind == JsonValueKind.Object)
            {
                if (isObj) { set(Make(type, name, go, v)); return; }
                var inst = current ?? Activator.CreateInstance(type, true);
                Apply(go, inst, v);
                set(inst);
                return;
            }
            if (v.ValueKind == JsonValueKind.String && isObj)
            {
                var path = v.GetString();
                _late.Add(() => set(Resolve(path, type)));
                return;
            }
            if (v.ValueKind == JsonValueKind.Array && (type.IsArray || IsList(type)))
            {
                var et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                int n = v.GetArrayLength(), i = 0;
                IList list = type.IsArray ? Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(type);
                foreach (var el in v.EnumerateArray())
                {
                    int at = i++;
                    if (!type.IsArray) { list.Add(et.IsValueType ? Activator.CreateInstance(et) : null); }
                    Set(go, et, null, x => list[at] = x, $"{name}[{at}]", el);
                }
                set(list);
                return;
            }
            set(Plain(type, v));
        }

        object Resolve(string path, Type type)
        {
            var g = path.StartsWith("/") ? GameObject.Find(path) : path.Length == 0 ? _root : _root.transform.Find(path)?._go;
            if (g is null) { Debug.LogWarning($"View file: no object at '{path}'"); return null; }
            if (type == typeof(GameObject)) { return g; }
            return typeof(Transform).IsAssignableFrom(type) ? g.transform : g.GetComponent(type);
        }

        static object Plain(Type type, JsonElement v)
        {
            if (v.ValueKind == JsonValueKind.Null) { return null; }
            if (v.ValueKind == JsonValueKind.Array)
            {
                var f = new List<float>();
                foreach (var el in v.EnumerateArray()) { f.Add(el.GetSingle()); }
                float F(int i, float d) => i < f.Count ? f[i] : d;
                if (type == typeof(Vector2)) { return new Vector2(F(0, 0), F(1, 0)); }
                if (type == typeof(Vector3)) { return new Vector3(F(0, 0), F(1, 0), F(2, 0)); }
                if (type == typeof(Vector4)) { return new Vector4(F(0, 0), F(1, 0), F(2, 0), F(3, 0)); }
                if (type == typeof(Color)) { return new Color(F(0, 0), F(1, 0), F(2, 0), F(3, 1)); }
            }
            if (type.IsEnum)
            {
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString(), true) : Enum.ToObject(type, v.GetInt64());
            }
            if (type == typeof(string)) { return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText(); }
            if (type == typeof(bool)) { return v.GetBoolean(); }
            if (v.ValueKind == JsonValueKind.String && type.GetConstructor(new[] { typeof(string) }) is { } ctor) { return ctor.Invoke(new object[] { v.GetString() }); }
            return Convert.ChangeType(v.GetDouble(), Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }

        void Self(GameObject go, JsonProperty p)
        {
            var rt = go.transform;
            var v = p.Value;
            switch (p.Name)
            {
                case "@active": go._activeSelf = v.GetBoolean(); break;
                case "@name": go._name = v.GetString(); break;
                case "@pos": rt._anchored = (Vector2)Plain(typeof(Vector2), v); break;
                case "@size": rt._sizeDelta = (Vector2)Plain(typeof(Vector2), v); break;
                case "@pivot": rt._pivot = (Vector2)Plain(typeof(Vector2), v); break;
                case "@anchorMin": rt._anchorMin = (Vector2)Plain(typeof(Vector2), v); break;
                case "@anchorMax": rt._anchorMax = (Vector2)Plain(typeof(Vector2), v); break;
                case "@scale": rt._localScale = (Vector3)Plain(typeof(Vector3), v); break;
                case "@children":
                    int i = 0;
                    foreach (var el in v.EnumerateArray()) { Make(typeof(GameObject), go.name + "_" + i++, go, el); }
                    break;
                case "@add": if (go.GetComponent(Added(v.GetString())) is null) { go.AddSilently(Added(v.GetString())); } break;
                case "@parent":
                    var path = v.GetString();
                    _late.Add(() => rt.SetParent((Transform)Resolve(path, typeof(Transform)), false));
                    break;
                default: Debug.LogWarning($"View file: unknown key '{p.Name}'"); break;
            }
        }
    }
}
