/*
 * Base behaviour for every screen prefab. Init hooks up the optional close button and stretches
 * the screen to fill its parent. Open shows the screen on top. Close dismisses ads and then either
 * hides the screen or destroys it and drops it from UIManager's cache, depending on CloseMode.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;

namespace UIGF
{
    public class BaseUIForm : MonoBehaviour
    {
        /// <summary>
        /// 叉叉
        /// </summary>
        public GameObject _btnClose_Base;

        /// <summary>
        /// 界面关闭处理
        /// </summary>
        public UiCloseMode CloseMode;

        public virtual void Init()
        {
            // Unity's overloaded equality makes a call on an already destroyed component return
            // here before its transform is touched.
            if (this == null)
            {
                return;
            }

            if (_btnClose_Base != null)
            {
                UGUIEventListener.Get(_btnClose_Base, true).onClick = (go) => { Close(); };
            }
            
            // Zeroing both offsets makes a fully stretched RectTransform fill its parent exactly;
            // rect is null, and the lines below throw, if the object has no RectTransform.
            RectTransform rect = transform as RectTransform;
            transform.SetAsLastSibling();
            rect.localPosition = Vector3.zero;
            rect.offsetMax = Vector2.zero;
            rect.offsetMin = Vector2.zero;
        }

        /// <summary>
        /// 开始
        /// </summary>
        public virtual void Open()
        {
            if (!this)
                return;

            gameObject.SetActive(true);
            transform.SetAsLastSibling();
            GameMainManager.Instance.StopParticleEffect();
        }

        /// <summary>
        /// 销毁或隐藏
        /// </summary>
        public virtual void Close()
        {
            if (!this)
                return;
            
            ADManager.Instance.CloseExpAD();
            ADManager.Instance.CloseBanner();
            CJAdManager.Instance.DisposeExpressIntAd();
            // Hide keeps the instance in UIManager's dictionary so the next open reuses it; any
            // other mode removes it and destroys it.
            if (CloseMode == UiCloseMode.Hide)
            {
                gameObject.SetActive(false);
            }
            else
            {
                //将窗体从当前缓存的UI窗体集合中移除
                UIManager.Instance.RemoveForm(gameObject.name);
                //销毁
                Destroy(gameObject);
            }
            
            // Destroy only takes effect at the end of the frame, so waiting 0.1 s lets GetLastUI
            // see the canvas without this screen.
            UIUtils.DelayExeAction(0.1f, () =>
            {
                if (UIManager.Instance.GetLastUI() is MainUIs)
                {
                    CJAdManager.Instance.OpenBxmFloatV();
                }
            });
        }
    }
}
