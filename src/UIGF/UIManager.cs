/*
 * Keeps one instance of each screen type, keyed by the type's name, and creates it on first
 * request by cloning the prefab that AssetManager cached under the lowercased name. Init must run
 * first so the canvas transform is known, because clones are parented to it and GetLastUI scans
 * its children. OpenUiForm reuses or creates a screen, shows it, and closes the floating ad unless
 * the screen is the main screen. Closing paths drop the dictionary entry unless the screen only
 * hides and, after a short delay, reopen that ad when the main screen is on top again.
 */
using System;
using System.Collections.Generic;
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Utils;

namespace UIGF
{
    public  class UIManager : MonoBehaviour
    {
        /// <summary>
        /// 单例案例
        /// </summary>
        private static UIManager _instance;

        /// <summary>
        /// UI窗体的父画布
        /// </summary>
        private Canvas _mainCanvas;
        private Transform _mainCanvasTrans;

        /// <summary>
        /// 当前缓存的所有窗体（栈结构）
        /// </summary>
        private List<BaseUIForm> _cachedFormsList = new List<BaseUIForm>();
        
        /// <summary>
        /// Keys are typeof(T).Name, which also becomes the clone's GameObject name, so
        /// BaseUIForm.Close can remove itself through RemoveForm(gameObject.name).
        /// </summary>
        private Dictionary<string, BaseUIForm> _cachedFormsDict = new Dictionary<string, BaseUIForm>();
    
        public static UIManager Instance
        {
            get {
                // Created lazily on first access; DontDestroyOnLoad keeps the object and its
                // cached screens alive across scene loads.
                if (_instance == null)
                {
                    GameObject obj = new GameObject();
                    //设置对象不能被释放
                    DontDestroyOnLoad(obj);
                    //创建脚本的实例对象
                    _instance = obj.AddComponent<UIManager>();
                    obj.name = _instance.GetType().ToString();
                }
                return _instance;
            }
        }
        
        public Transform MainCanvasTrans
        {
            get
            {
                return _mainCanvasTrans;
            }
        }

        public void Init()
        {
            _mainCanvas = ApplicationController.Instance.MainCanvas;
            if (_mainCanvas != null)
            {
                _mainCanvasTrans = _mainCanvas.transform;
            }
            else
            {
                LogUtils.LogError("OpenUIForm MainCanvas isNull,",true);
            }
        }

        /// <summary>
        /// Children later in the hierarchy draw on top, so scanning from the last child returns the
        /// topmost active screen. Active children without a BaseUIForm are skipped. Returns null
        /// when no screen is visible, and throws if Init has not set _mainCanvasTrans.
        /// </summary>
        public BaseUIForm GetLastUI()
        {
            //从集合最后一个位置开始遍历查找
            for (int i = _mainCanvasTrans.childCount-1; i >= 0; i--)
            {
                //如果当前位置窗体已经显示
                if (_mainCanvasTrans.GetChild(i).gameObject.activeSelf)
                {
                    //获取窗体脚本
                    if (_mainCanvasTrans.GetChild(i).GetComponent<BaseUIForm>() != null)
                    {
                        return _mainCanvasTrans.GetChild(i).GetComponent<BaseUIForm>();
                    }
                }
            }
            return null;
        }

        public void CloseAll()
        {
            //记录需要删除的ui
            List<string> keys = new List<string>();
            foreach (string key in _cachedFormsDict.Keys)
            {
                keys.Add(key);
            }
            for (int i = 0; i < keys.Count; i++)
            {
                // Forcing Destroy mode makes every cached form destroy itself rather than hide, so
                // no hidden instance survives the Clear below.
                _cachedFormsDict[keys[i]].CloseMode = UiCloseMode.Destroy;
                _cachedFormsDict[keys[i]].Close();
            }
            _cachedFormsDict.Clear();
        }
        
        public void CloseUiForm<T>() where T : BaseUIForm
        {
            //1. 获取当前需要关闭的UI窗体名称
            string uiFormsName = typeof(T).Name;

            //2. 判断是否存在 正在打开的窗体中
            BaseUIForm baseUiForm = GetExistsUiForm<T>();

            // Unity's bool conversion is false for both null and destroyed forms.
            if (baseUiForm)
            {
                //卸载UI预设对象
                baseUiForm.Close();
            }
            

            //3. 从缓存中移除当前关闭窗体
            if (!baseUiForm || baseUiForm.CloseMode != UiCloseMode.Hide)
            {
                _cachedFormsDict.Remove(uiFormsName);
            }

            UIUtils.DelayExeAction(0.1f, () =>
            {
                if (GetLastUI() is MainUIs)
                {
                    CJAdManager.Instance.OpenBxmFloatV();
                }
            });
        }

        public void RemoveForm(string name)
        {
            _cachedFormsDict.Remove(name);
        }


        /// <summary>
        /// 显示UI界面
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T OpenUiForm<T>() where T : BaseUIForm
        {
            //1. 验证所有窗体是否已经打开中
            BaseUIForm baseUiFormScripts = GetUiForm<T>(true);
            // If the prefab was not cached, GetUiForm returns null and this call throws, so
            // AssetManager's UI group must be loaded before any screen opens.
            baseUiFormScripts.Open();

            if (!(baseUiFormScripts is MainUIs))
            {
                CJAdManager.Instance.CloseBxmFV();
            }

            //4. 返回当前打开的窗体
            return (T)baseUiFormScripts;
        }

        /// <summary>
        /// 获取已经存在的Ui窗体
        /// </summary>
        public T GetExistsUiForm<T>() where T : BaseUIForm
        {
            // Passing false makes this a pure lookup that never instantiates a prefab.
            BaseUIForm baseUiForm = GetUiForm<T>(false);

            if (baseUiForm == null)
            {
                return null;
            }

            T tUiForm = baseUiForm.GetComponent<T>();
            if (!tUiForm)
            {
                return null;
            }
            
            return tUiForm;
        }

        /// <summary>
        /// 创建UI并加入缓存里面
        /// </summary>
        /// <returns></returns>
        private BaseUIForm CreateUiFormFromBundle<T>() where T : BaseUIForm
        {
            string uiName = typeof(T).Name;
            // Prefabs are keyed by lowercased file name, so a type named ShopForm looks up
            // "shopform".
            GameObject go = AssetManager.Instance.GetUiBundleByPath(uiName.ToLower());
            if (go != null)
            {
                GameObject goClone = Object.Instantiate(go, _mainCanvasTrans);
                //重命名克隆对象
                goClone.name = uiName;
                BaseUIForm uiform = goClone.GetComponent<T>();
                uiform.Init();
                // This is normally reached only after GetUiForm missed the key, so the guard just
                // avoids an exception from Add on a duplicate.
                if (!_cachedFormsDict.ContainsKey(uiName))
                {
                    _cachedFormsDict.Add(uiName, uiform);
                }
                return uiform;
            }

            return null;

        }

        /// <summary>
        /// 实例化窗体对象
        /// </summary>
        /// <returns></returns>
        private BaseUIForm GetUiForm<T>(bool isDefaultCreate = true) where T : BaseUIForm
        {
            //检测缓存集合中是否存在
            string uiName = typeof(T).Name;
            if (_cachedFormsDict.ContainsKey(uiName))
            {
                return _cachedFormsDict[ uiName ];
            }

            // A lookup-only caller gets null here instead of a new instance.
            if (!isDefaultCreate) return null;
            return CreateUiFormFromBundle<T>();
        }
    }
}
