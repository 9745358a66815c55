/*
 * UI helpers: run an action after a delay, clear a container's children, reach a transform's
 * RectTransform, and take a screenshot on the next frame. The coroutines run on
 * ApplicationController, which lives for the whole session.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Utils
{
    public static class UIUtils
    {
        public static void DelayExeAction(float delay, Action action)
        {
            ApplicationController.Instance.StartCoroutine(DelayExe(delay, action));
        }

        private static IEnumerator DelayExe(float delay, Action action)
        {
            yield return WaitforUtils.WaitForSeconds(delay);
            action?.Invoke();
        }

        public static void DestroyChildren(this Transform parent)
        {
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
            }
        }

        public static RectTransform GetRectTransform(this Transform transform)
        {
            return transform as RectTransform;
        }

        public static void PrintScreenNextFrame(Action<Texture2D> callback)
        {
            PrintScreenNextFrame(callback, new Rect(0, 0, Screen.width, Screen.height));
        }

        /// <summary>
        /// Hands the callback a picture of the screen area rect, read at the end of the next frame.
        /// </summary>
        public static void PrintScreenNextFrame(Action<Texture2D> callback, Rect rect)
        {
            ApplicationController.Instance.StartCoroutine(PrintScreen(callback, rect));
        }

        private static IEnumerator PrintScreen(Action<Texture2D> callback, Rect rect)
        {
            yield return WaitforUtils.WaitFrame;
            Texture2D texture = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
            texture.ReadPixels(rect, 0, 0);
            texture.Apply();
            callback?.Invoke(texture);
        }
    }
}
