// Stands in for Unity's asset loading: Resources, Addressables (completing on a later frame), AssetReference.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.U2D;

namespace UnityEngine
{
    internal static class Assets
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        // "Assets/..." addresses are relative to the repo root, where Assets is Application.dataPath.
        internal static string FileOf(string address)
        {
            var rel = address.StartsWith("Assets/") ? address.Substring(7) : address;
            return Path.Combine(Application.dataPath, rel);
        }

        // The asset at an address as the requested type, or null (logged) when it can't be had.
        internal static object Load(Type type, string address)
        {
            if (!s_cache.TryGetValue(address, out var asset) || !asset || !Fits(asset, type))
            {
                asset = Create(type, address);
                if (asset is null) { return null; }
                s_cache[address] = asset;
            }
            return asset is GameObject g && type != typeof(GameObject) && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : asset;
        }

        static bool Fits(Object a, Type type) => type.IsInstanceOfType(a) || a is GameObject g && typeof(Component).IsAssignableFrom(type) && g.GetComponent(type) is not null;

        static Object Create(Type type, string address)
        {
            var name = Path.GetFileNameWithoutExtension(address);
            if (type == typeof(TextAsset))
            {
                var file = FileOf(address);
                if (!File.Exists(file))
                {
                    Debug.LogError($"InvalidKeyException: no asset at '{address}'");
                    return null;
                }
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            // Atlases, sprites, clips and textures are empty placeholders named after the file,
            // not the real asset's content as Unity loads it.
            if (type == typeof(SpriteAtlas)) { return new SpriteAtlas { name = name }; }
            if (type == typeof(Sprite)) { return Sprite.Blank(name); }
            if (type == typeof(AudioClip)) { return new AudioClip { name = name }; }
            if (type == typeof(Texture2D) || type == typeof(Texture)) { return new Texture2D(4, 4) { name = name }; }
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError($"No placeholder for {type.Name} at '{address}'");
                return null;
            }
            // A GameObject is built around the game's MonoBehaviour named like the file, plus the
            // .view.json beside it if any, where Unity loads the prefab's saved contents.
            var comp = type == typeof(GameObject) ? FindType(name) : type;
            var view = FileOf(address) + ".view.json";
            JsonElement? spec = null;
            if (File.Exists(view))
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(view));
                spec = doc.RootElement.Clone();
            }
            return Placeholder.Build(comp, name, spec, true);
        }

        // A component type of the game by simple name, case-insensitive (null when there is none).
        internal static Type FindType(string name)
        {
            if (s_types.TryGetValue(name, out var t)) { return t; }
            try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var c in types)
                {
                    if (c is not null && c.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && typeof(MonoBehaviour).IsAssignableFrom(c) && !c.IsAbstract)
                    {
                        if (t is null || c.Name == name) { t = c; }
                    }
                }
            }
            return s_types[name] = t;
        }
    }

    public static class Resources
    {
        // "Assets/Resources/<path>" (a prefab placeholder for GameObject and component types, the file for a TextAsset).
        public static T Load<T>(string path) where T : Object
        {
            var address = "Assets/Resources/" + path;
            // For GameObject and component types this stub gives a placeholder even when nothing
            // exists at the path, unlike Unity, whose Resources.Load gives null for a missing
            // asset.
            if (typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T))) { address += ".prefab"; }
            else if (typeof(T) == typeof(TextAsset))
            {
                var dir = Path.GetDirectoryName(Assets.FileOf(address));
                var found = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : Array.Empty<string>();
                if (found.Length == 0) { return null; }
                address += Path.GetExtension(found[0]);
            }
            return Assets.Load(typeof(T), address) as T;
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal sealed class Op
        {
            internal AsyncOperationStatus Status;
            internal TObject Result;
            internal Action<AsyncOperationHandle<TObject>> Completed;
        }

        internal readonly Op _op;

        internal AsyncOperationHandle(Op op) { _op = op; }

        public AsyncOperationStatus Status => _op.Status;
        public TObject Result => _op.Result;
        public bool IsDone => _op.Status != AsyncOperationStatus.None;

        // Added after completion, the handler runs at once.
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (IsDone) { value?.Invoke(this); } else { _op.Completed += value; }
            }
            remove => _op.Completed -= value;
        }

        internal void Finish(object result)
        {
            _op.Result = result is TObject t ? t : default;
            _op.Status = result is null ? AsyncOperationStatus.Failed : AsyncOperationStatus.Succeeded;
            var c = _op.Completed;
            _op.Completed = null;
            c?.Invoke(this);
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        // Loads on the next frame, as Unity's asynchronous loads do.
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var h = new AsyncOperationHandle<TObject>(new AsyncOperationHandle<TObject>.Op());
            EngineHost.Post(() => h.Finish(key is null ? null : Assets.Load(typeof(TObject), key.ToString())));
            return h;
        }

        /// <summary>
        /// Unity lowers the handle's reference count here and can unload the asset at zero; this
        /// stub does nothing, so the handle's result stays usable.
        /// </summary>
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            // Assets stay loaded: their placeholders are cheap and clones never depend on them.
        }
    }

    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID = "";

        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid; }

        // The address of the asset (this stand-in keys assets by address).
        public virtual object RuntimeKey => m_AssetGUID;

        /// <summary>
        /// Unity's AssetReference keeps its load handle and logs an error when loaded again before
        /// release; this stub starts a fresh load on every call.
        /// </summary>
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() => Addressables.LoadAssetAsync<TObject>(RuntimeKey);
    }
}
