/*
 * Loads a JSON manifest through Addressables, then loads every address it lists under the UI,
 * Config, CommonRes, Audio and CommonText arrays. Each result is cached under its lowercased file
 * name, without directory or extension. Init starts the chain, and the five groups load in
 * parallel. Each group invokes ResourcesInitCompleted when its own last asset arrives, so
 * listeners can be called up to five times. Getters work only after their group has loaded, and
 * UpdateConfig replaces an already cached config.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Rendering;
using UnityEngine.U2D;

namespace Managers
{
    public class AssetManager : MonoBehaviour
    {
        /// <summary>
        /// 单例案例
        /// </summary>
        private static AssetManager _instance;

        /// <summary>
        /// Holds screen prefabs, which UIManager clones through GetUiBundleByPath.
        /// </summary>
        private Dictionary<string, GameObject> _cachedFormsDict = new Dictionary<string, GameObject>();
        private Dictionary<string, JsonData> _cachedConfigDict = new Dictionary<string, JsonData>();
        private Dictionary<string, GameObject> _cachedGameEntityDict = new Dictionary<string, GameObject>();
        private Dictionary<string, SpriteAtlas> _cachedSpriteDict = new Dictionary<string, SpriteAtlas>();
        private Dictionary<string, AudioClip> _cachedAudioDict = new Dictionary<string, AudioClip>();
        private Dictionary<string, string> _cachedText = new Dictionary<string, string>();
        /// <summary>
        /// Handles of the cached prefabs, atlases and clips, kept so those assets stay loaded; released when this
        /// manager is destroyed.
        /// </summary>
        private List<AsyncOperationHandle<GameObject>> _formHandles = new List<AsyncOperationHandle<GameObject>>();
        private List<AsyncOperationHandle<SpriteAtlas>> _spriteHandles = new List<AsyncOperationHandle<SpriteAtlas>>();
        private List<AsyncOperationHandle<AudioClip>> _audioHandles = new List<AsyncOperationHandle<AudioClip>>();
        /// <summary>
        /// Holds an empty object until the manifest loads, after which it is replaced by the parsed
        /// manifest.
        /// </summary>
        private JsonData _bundleInfoJson = new JsonData();

        public static AssetManager Instance
        {
            get {
                if (_instance == null)
                {
                    GameObject obj = new GameObject();
                    //设置对象不能被释放
                    DontDestroyOnLoad(obj);
                    //创建脚本的实例对象
                    _instance = obj.AddComponent<AssetManager>();
                    obj.name = _instance.GetType().ToString();
                }
                return _instance;
            }
        }



        public void Init()
        {
            // Loading is asynchronous, so nothing else is requested until this handle's Completed
            // callback runs.
            ApplicationController.Instance.BundleRootJsonConfig.LoadAssetAsync<TextAsset>().Completed += LoadBundleConfigCompleted;
            
        }

        private void LoadBundleConfigCompleted(AsyncOperationHandle<TextAsset> op)
        {
            // When the manifest fails to load, no group is requested and ResourcesInitCompleted
            // never fires.
            if (op.Status == AsyncOperationStatus.Succeeded)
            {
                UnityEngine.Debug.Log(op.Result.ToString());
                // The manifest must be an object whose keys hold arrays of address strings; a
                // missing key makes the matching group's indexer fail.
                _bundleInfoJson = JsonMapper.ToObject(op.Result.ToString());
                LoadUIRes();
                LoadCommonConfig();
                LoadCommonSprite();
                LoadCommonAudio();
                LoadCommonText();
            }
        }

        private void LoadUIRes()
        {
            var arrayAdd = _bundleInfoJson["UI"];
            // len counts the loads still pending, and the callback that brings it to zero fires
            // the event. A failed load never decrements len, so one failure suppresses the group's
            // event. An empty array starts no loads, so its group never fires at all.
            var len = arrayAdd.Count;
            foreach (JsonData item in arrayAdd)
            {
                // This local copy is what each callback's lambda captures to rebuild the key.
                var adr = item;
                Addressables.LoadAssetAsync<GameObject>(adr.ToString()).Completed += (gop) =>
                {
                    if (gop.Status == AsyncOperationStatus.Succeeded)
                    {
                        //只留名字
                        var str =  adr.ToString();
                        // Example: "Assets/UI/ShopForm.prefab" becomes "shopform.prefab" here and
                        // "shopform" after the next step. An address without a '.' makes
                        // LastIndexOf return −1 and Remove throw.
                        str = str.Remove(0, str.LastIndexOf('/') + 1).ToLower();
                        //去掉.后缀
                        str = str.Remove(str.LastIndexOf('.'));
                        // Add throws on a duplicate key, for example the same file name in two
                        // folders. The exception then stops that load from being counted.
                        _cachedFormsDict.Add(str, gop.Result);
                        _formHandles.Add(gop);
                        if (--len <= 0)
                        {
                            UnityEngine.Debug.Log("加载ui完毕");
                            ResourcesInitCompleted?.Invoke();
                        }
                    }
                };
            }
        }

        private void LoadCommonConfig()
        {
            var arrayAdd = _bundleInfoJson["Config"];
            var len = arrayAdd.Count;
            foreach (JsonData item in arrayAdd)
            {
                var adr = item;
                Addressables.LoadAssetAsync<TextAsset>(adr.ToString()).Completed += (gop) =>
                {
                    if (gop.Status == AsyncOperationStatus.Succeeded)
                    {
                        //只留名字
                        var str =  adr.ToString();
                        str = str.Remove(0, str.LastIndexOf('/') + 1).ToLower();
                        //去掉.后缀
                        str = str.Remove(str.LastIndexOf('.'));
                        // Malformed JSON throws inside the callback, so that config is neither
                        // cached nor counted toward the group's total.
                        JsonData mapper = JsonMapper.ToObject<JsonData>(gop.Result.text);
                        _cachedConfigDict.Add(str, mapper);
                        Addressables.Release(gop);
                        if (--len <= 0)
                        {
                            UnityEngine.Debug.Log("加载config完毕");
                            ResourcesInitCompleted?.Invoke();
                        }
                    }
                };
            }
        }
        
        private void LoadCommonSprite()
        {
            var arrayAdd = _bundleInfoJson["CommonRes"];
            var len = arrayAdd.Count;
            foreach (JsonData item in arrayAdd)
            {
                var adr = item;
                Addressables.LoadAssetAsync<SpriteAtlas>(adr.ToString()).Completed += (gop) =>
                {
                    if (gop.Status == AsyncOperationStatus.Succeeded)
                    {
                        //只留名字
                        var str =  adr.ToString();
                        str = str.Remove(0, str.LastIndexOf('/') + 1).ToLower();
                        //去掉.后缀
                        str = str.Remove(str.LastIndexOf('.'));
                        _cachedSpriteDict.Add(str, gop.Result);
                        _spriteHandles.Add(gop);
                        if (--len <= 0)
                        {
                            UnityEngine.Debug.Log("加载config完毕");
                            ResourcesInitCompleted?.Invoke();
                        }
                    }
                };
            }
        }
        
        private void LoadCommonAudio()
        {
            var arrayAdd = _bundleInfoJson["Audio"];
            var len = arrayAdd.Count;
            foreach (JsonData item in arrayAdd)
            {
                var adr = item;
                Addressables.LoadAssetAsync<AudioClip>(adr.ToString()).Completed += (gop) =>
                {
                    if (gop.Status == AsyncOperationStatus.Succeeded)
                    {
                        //只留名字
                        var str =  adr.ToString();
                        str = str.Remove(0, str.LastIndexOf('/') + 1).ToLower();
                        //去掉.后缀
                        str = str.Remove(str.LastIndexOf('.'));
                        _cachedAudioDict.Add(str, gop.Result);
                        _audioHandles.Add(gop);
                        if (--len <= 0)
                        {
                            UnityEngine.Debug.Log("加载audio完毕");
                            ResourcesInitCompleted?.Invoke();
                        }
                    }
                };
            }
        }
        
        private void LoadCommonText()
        {
            var arrayAdd = _bundleInfoJson["CommonText"];
            var len = arrayAdd.Count;
            foreach (JsonData item in arrayAdd)
            {
                var adr = item;
                Addressables.LoadAssetAsync<TextAsset>(adr.ToString()).Completed += (gop) =>
                {
                    if (gop.Status == AsyncOperationStatus.Succeeded)
                    {
                        //只留名字
                        var str =  adr.ToString();
                        str = str.Remove(0, str.LastIndexOf('/') + 1).ToLower();
                        //去掉.后缀
                        str = str.Remove(str.LastIndexOf('.'));
                        // Only the text content is kept, not the TextAsset itself.
                        _cachedText.Add(str, gop.Result.text);
                        Addressables.Release(gop);
                        if (--len <= 0)
                        {
                            ResourcesInitCompleted?.Invoke();
                        }
                    }
                };
            }
        }
        
        /// <summary>
        /// Fired once by each group that finishes loading every listed asset, so listeners should
        /// expect repeated calls.
        /// </summary>
        public Action ResourcesInitCompleted;

        private void OnDestroy()
        {
            _formHandles.ForEach(Addressables.Release);
            _spriteHandles.ForEach(Addressables.Release);
            _audioHandles.ForEach(Addressables.Release);
        }



        /// <summary>
        /// 根据路径获取ui bundle
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public GameObject GetUiBundleByPath(string path)
        {
            //转小写防止文件路径出错
            path = path.ToLower();
            if (!_cachedFormsDict.ContainsKey(path))
            {
                return null;
            }
            return _cachedFormsDict[path];
        }

        public JsonData GetCommonJsonByPath(string path)
        {
            //转小写防止文件路径出错
            path = path.ToLower();
            if (!_cachedConfigDict.ContainsKey(path))
            {
                return null;
            }
            return _cachedConfigDict[path];
        }

        public SpriteAtlas GetCommonSpriteByPath(string path)
        {
            //转小写防止文件路径出错
            path = path.ToLower();
            if (!_cachedSpriteDict.ContainsKey(path))
            {
                return null;
            }
            return _cachedSpriteDict[path];
        }

        public string GetCommonTextByPath(string path)
        {
            //转小写防止文件路径出错
            path = path.ToLower();
            if (!_cachedText.ContainsKey(path))
            {
                return null;
            }
            return _cachedText[path];
        }

        /// <summary>
        /// Only names already loaded are replaced; unknown names are ignored, and invalid JSON
        /// throws from the parser.
        /// </summary>
        public void UpdateConfig(string name, string json)
        {
            //转小写防止文件路径出错
            name = name.ToLower();
            if (_cachedConfigDict.ContainsKey(name))
            {
                JsonData mapper = JsonMapper.ToObject(json);
                _cachedConfigDict[name] = mapper;
            }
        }

        public Sprite GetShareThumb()
        {
            // Unlike the path getters, this throws KeyNotFoundException if no atlas named "icon"
            // was loaded. If the atlas has no such sprite, the result is null.
            return _cachedSpriteDict["icon"].GetSprite("ic_launcher192");
        }

        public Sprite GetFishByName(string name)
        {
            // Throws when no "fish" atlas is cached; the result is null when the atlas lacks the
            // named sprite.
            return _cachedSpriteDict["fish"].GetSprite(name);
        }
        
        
        public AudioClip GetAudioByPath(string name)
        {
            // Unlike the other getters, this does not lowercase the name, so callers must pass the
            // lowercased key that the loader stored.
            if (!_cachedAudioDict.ContainsKey(name))
            {
                return null;
            }
            return _cachedAudioDict[name];
        }
    }
}
