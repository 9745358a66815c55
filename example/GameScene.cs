// The host's part of Unity: builds the scene the game expects, finds objects by path and shows the screen as text.
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public static class GameScene
    {
        public static Transform Canvas { get; private set; }

        public static void Build()
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
            Canvas = canvas.transform;

            Object.Instantiate(Resources.Load<GameMainManager>("GameMainManager"));
            var app = new GameObject("ApplicationController");
            app.SetActive(false);
            var controller = app.AddComponent<ApplicationController>();
            controller.MainCanvas = canvas.GetComponent<Canvas>();
            controller.isDebugLog = true;
            controller.BundleRootJsonConfig = new AssetReference("Assets/BundleResources/BundleConfig/Bundlefest.json");
            typeof(ApplicationController).GetField("_mainCanvasTra", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, canvas.transform);
            app.SetActive(true);
        }

        // Object names from the canvas down; "(Clone)" is left out. The last active match wins (topmost).
        public static GameObject Find(string path)
        {
            GameObject found = null;
            foreach (var (p, t) in Walk(Canvas, ""))
            {
                if (p == path || p.EndsWith("/" + path))
                {
                    found = t.gameObject;
                }
            }
            return found;
        }

        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (var (p, t) in Walk(Canvas, ""))
            {
                string text = Text(t.gameObject);
                bool tap = HostInput.IsTappable(t.gameObject);
                if (text != null || tap)
                {
                    sb.Append(p);
                    if (text != null) { sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"'); }
                    if (tap) { sb.Append(" [tap]"); }
                    sb.AppendLine();
                }
            }
            return sb.ToString();
        }

        public static string Text(GameObject go)
        {
            var input = go.GetComponent<InputField>();
            if (input) { return input.text; }
            var tmpInput = go.GetComponent<TMPro.TMP_InputField>();
            if (tmpInput) { return tmpInput.text; }
            var text = go.GetComponent<Text>();
            if (text && text.enabled) { return text.text; }
            var tmp = go.GetComponent<TMPro.TMP_Text>();
            return tmp && tmp.enabled ? tmp.text : null;
        }

        static IEnumerable<(string, Transform)> Walk(Transform parent, string prefix)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                string path = prefix + child.name.Replace("(Clone)", "");
                yield return (path, child);
                foreach (var item in Walk(child, path + "/"))
                {
                    yield return item;
                }
            }
        }
    }
}
