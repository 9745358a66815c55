// The host's part of Unity: builds the scene the game expects, finds objects by path and shows the screen as text.
using System;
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
        /// <summary>
        /// Set by Build; Find, Show and NewTip all start from it, so Build has to run before any
        /// command or poll.
        /// </summary>
        public static Transform Canvas { get; private set; }

        public static void Build()
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            // The scaler works toward a 1080 x 1920 portrait layout, and the canvas rect is given
            // the same size.
            canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
            Canvas = canvas.transform;

            UnityEngine.Object.Instantiate(Resources.Load<GameMainManager>("GameMainManager"));
            var app = new GameObject("ApplicationController");
            // The object stays inactive while the controller is added and filled in. That way the
            // controller's Awake and OnEnable only run at SetActive(true), after the canvas, log
            // switch, bundle config and private canvas field are all set.
            app.SetActive(false);
            var controller = app.AddComponent<ApplicationController>();
            controller.MainCanvas = canvas.GetComponent<Canvas>();
            controller.isDebugLog = true;
            controller.BundleRootJsonConfig = new AssetReference("Assets/BundleResources/BundleConfig/Bundlefest.json");
            // _mainCanvasTra is private, so it is reached through reflection with NonPublic |
            // Instance.
            typeof(ApplicationController).GetField("_mainCanvasTra", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, canvas.transform);
            app.SetActive(true);
        }

        // One host command (all but wait and quit); returns what it prints.
        public static string Command(string line)
        {
            // A line splits into at most three words, and the third keeps its inner spaces, so
            // "type Form/Name hello world" types "hello world".
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            // The first argument is looked up for every command, so tap, drag and type share the
            // one not-found message built on the next line.
            GameObject target = words.Length > 1 ? Find(words[1]) : null;
            string missing = "no such object: " + (words.Length > 1 ? words[1] : "") + "\n";
            switch (words.Length > 0 ? words[0] : "")
            {
                case "show":
                    return Show();
                case "tap":
                    // An empty string means success; a missing object or a click that HostInput
                    // refuses both print the not-found message.
                    return target && HostInput.Click(target) ? "" : missing;
                case "drag":
                    GameObject to = words.Length > 2 ? Find(words[2]) : null;
                    // Both ends must be found and the drag accepted, otherwise the message names
                    // only the first path.
                    return target && to && HostInput.Drag(target, to) ? "" : missing;
                case "type":
                    return target && HostInput.Type(target, words.Length > 2 ? words[2] : "") ? "" : missing;
                case "focus":
                    // Only a line ending in " on" turns focus on; "focus off" or a bare "focus"
                    // turns it off.
                    EngineHost.SetFocus(line.EndsWith(" on"));
                    return "";
                case "web":
                    // Does nothing when no web view is open.
                    UniWebView.Current?.HostOpenUrl(words[1]);
                    return "";
                case "webclose":
                    UniWebView.Current?.HostClose();
                    return "";
                case "pick":
                    // The word none clears the stored path to null; any other word is stored as
                    // the file path.
                    NativeGallery.HostPickedImagePath = words[1] == "none" ? null : words[1];
                    return "";
                default:
                    // An empty or unknown command prints this list.
                    return "commands: show, tap PATH, drag PATH PATH, type PATH TEXT, wait SECONDS, focus on|off, web URL, webclose, pick FILE|none, quit\n";
            }
        }

        /// <summary>
        /// Holds the tip text from the previous NewTip call, so each tip is reported once.
        /// </summary>
        static string _lastTip;

        // The text of a tip (TipsManager's) that has just come up, or null.
        public static string NewTip()
        {
            // Transform.Find with a plain name only looks at the Canvas's direct children.
            var tip = Canvas.Find("Tips(Clone)");
            string text = tip && tip.gameObject.activeSelf ? tip.Find("_txtTip")?.GetComponent<Text>()?.text : null;
            // Polls that see "A", "A", nothing, "A" return "A", null, null, "A": the step with no
            // tip resets _lastTip, so the same text showing again counts as new.
            bool isNew = text != null && text != _lastTip;
            _lastTip = text;
            return isNew ? text : null;
        }

        // Object names from the canvas down; "(Clone)" is left out. The last active match wins (topmost).
        static GameObject Find(string path)
        {
            GameObject found = null;
            foreach (var (p, t) in Walk(Canvas, ""))
            {
                // Matching is by whole trailing segments: "Ok" matches "Ok" and "Dialog/Ok" but
                // not "BtnOk". A repeated name needs its suffix, as in "Ok#1".
                if (p == path || p.EndsWith("/" + path))
                {
                    found = t.gameObject;
                }
            }
            // Null when nothing matches, which the commands report as no such object.
            return found;
        }

        // Each active object with a text, a picture or a tap target (marked on the outermost object a tap reaches).
        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (var (p, t) in Walk(Canvas, ""))
            {
                // A hidden object is left out, but the walk still goes into its children; each of
                // them finds the same hidden ancestor in Hidden and is skipped too.
                if (Hidden(t))
                {
                    continue;
                }
                string text = Text(t.gameObject);
                var image = t.GetComponent<Image>();
                // A sprite with an empty name is still shown, as <picture>.
                string sprite = image && image.sprite ? image.sprite.name : "";
                if (image && image.sprite && sprite == "")
                {
                    sprite = "picture";
                }
                // t.parent is never null here, since Walk starts below the Canvas. A tappable
                // child inside a tappable parent gets no mark.
                bool tap = HostInput.IsTappable(t.gameObject) && !HostInput.IsTappable(t.parent.gameObject);
                if (text != null || sprite != "" || tap)
                {
                    sb.Append(p);
                    // Newlines are escaped so each object stays on one output line.
                    if (text != null) { sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"'); }
                    if (sprite != "") { sb.Append(" <").Append(sprite).Append('>'); }
                    if (tap) { sb.Append(" [tap]"); }
                    sb.AppendLine();
                }
            }
            return sb.ToString();
        }

        // Drawn fully transparent by a CanvasGroup, or shrunk to nothing, on it or above.
        static bool Hidden(Transform t)
        {
            // Climbs past the Canvas up to the scene root.
            for (; t; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                // && binds before ||, so the alpha test applies only when a CanvasGroup exists.
                // Alpha is compared to exactly 0, so 0.01 still counts as shown.
                if (group && group.alpha == 0 || t.localScale.x == 0 || t.localScale.y == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks in a fixed order and returns the first match: a slider's value, an input field's
        /// own text, an enabled Text, then an enabled TMP text. Returns null when the object has
        /// none.
        /// </summary>
        public static string Text(GameObject go)
        {
            var slider = go.GetComponent<Slider>();
            if (slider) { return slider.value.ToString(); }
            var input = go.GetComponent<InputField>();
            if (input) { return input.text; }
            var tmpInput = go.GetComponent<TMPro.TMP_InputField>();
            if (tmpInput) { return tmpInput.text; }
            var text = go.GetComponent<Text>();
            if (text && text.enabled) { return text.text; }
            var tmp = go.GetComponent<TMPro.TMP_Text>();
            return tmp && tmp.enabled ? tmp.text : null;
        }

        // Active objects with their paths; the second and later siblings of one name are "name#1", "name#2" ...
        static IEnumerable<(string, Transform)> Walk(Transform parent, string prefix)
        {
            // Counts are kept per parent, so numbering restarts under each one. Inactive children
            // are skipped before counting, so active siblings Item, Item(Clone), Item read Item,
            // Item#1, Item#2.
            var seen = new Dictionary<string, int>();
            for (int i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                string name = child.name.Replace("(Clone)", "");
                seen[name] = seen.TryGetValue(name, out int k) ? k + 1 : 0;
                string path = prefix + name + (seen[name] > 0 ? "#" + seen[name] : "");
                yield return (path, child);
                // A child's whole subtree comes out before its next sibling, and Find relies on
                // this order when it lets the last match win.
                foreach (var item in Walk(child, path + "/"))
                {
                    yield return item;
                }
            }
        }

    }
}
