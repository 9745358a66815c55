/*
 * Wraps Unity web requests for the app's API. Each public Send method checks reachability, then
 * starts a coroutine on ApplicationController.Instance that may show a shared loading spinner,
 * sends a GET or POST with a timeout, hides the spinner and passes the finished request to a
 * success or failure callback. The POST overloads differ only in body type and in extra int,
 * string or object values handed to the callbacks unchanged. GetParamSrc builds the signed WWWForm
 * bodies: it adds a timestamp, sorts the fields, joins them as key=value text and adds an RSA
 * signature under "sign". The Download coroutines fetch images or text and give the callback the
 * decoded result, or null on any failure, optionally caching images as PNG files.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Utils
{
    /// <summary>
    /// Holds only static members; the spinner overlay, its tween and the signing scratch dictionary
    /// are shared by every call.
    /// </summary>
    public class NetworkUtils
    {
        /// <summary>
        /// Spinner overlay, created from the "loading" resource under the main canvas by whichever
        /// request coroutine runs first, then reused. Because it is public, setting it to null
        /// makes the next request create a new one.
        /// </summary>
        public static GameObject LoadingObj = null;

        /// <summary>
        /// Endless rotation tween on the overlay's first child; created together with LoadingObj
        /// and restarted each time a request shows the overlay.
        /// </summary>
        private static Tween _loadingT = null;

        private const string _prikey = "YOUR_PRIVATE_KEY";

        /// <summary>
        /// Base API address built from NetConstant.HostAdrs. Being const, it is copied into any
        /// assembly that reads it. Inside the Send methods their own url parameter hides this
        /// field.
        /// </summary>
        public const string url = "https://" + NetConstant.HostAdrs + "/api/";

        public static bool IsNetworkConnecting()
        {
            // Reachability only says that some route such as Wi-Fi or carrier data exists; it does
            // not show that the host answers.
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        /// <summary>
        /// When offline, failure is reported synchronously, before this method returns, with a null
        /// request, so failure callbacks must accept null. Online, callbacks run later, when the
        /// coroutine finishes. A delegate built from a static method has a null Target, so the
        /// Target checks here and in the coroutine skip such callbacks.
        /// </summary>
        public static void SendHttpGetRequest(string url, Action<UnityWebRequest> requestSuccessCallback, bool isPrevent = true, Action<UnityWebRequest> requestFailCallback = null, int timeout = 20)
        {
            if (!IsNetworkConnecting())
            {
                if (null != requestFailCallback && null != requestFailCallback.Target)
                {
                    requestFailCallback(null);
                }
                return;
            }
            // The coroutine belongs to ApplicationController.Instance, so it keeps running if the
            // caller's object is destroyed. Target is compared as a plain object reference, so a
            // destroyed MonoBehaviour still passes the check and its callback is still invoked.
            ApplicationController.Instance.StartCoroutine(SendHttpGetRequestAc(url, requestSuccessCallback, isPrevent, requestFailCallback, timeout));
        }

        /// <summary>
        /// Runs the sequence that every request coroutine below repeats: create the spinner if
        /// needed, show it when isPrevent is set, send, hide, then dispatch on the outcome.
        /// </summary>
        private static IEnumerator SendHttpGetRequestAc(string url, Action<UnityWebRequest> requestSuccessCallback, bool isPrevent, Action<UnityWebRequest> requestFailCallback, int timeout)
        {
            LogUtils.Log("发起Get请求，URL：" + url);

            // Only on the first request: the overlay is parented to the main canvas and starts
            // hidden. The tween turns the first child -720 degrees around z in one second with
            // FastBeyond360, which is two full turns per second, and SetLoops(-1) repeats it
            // without end.
            if (LoadingObj == null)
            {
                LoadingObj = GameObject.Instantiate(Resources.Load<GameObject>("loading"), ApplicationController.Instance.MainCanvas.transform);
                LoadingObj.SetActive(false);
                _loadingT.SetAutoKill(false);
                _loadingT = LoadingObj.transform.GetChild(0).DORotate(new Vector3(0, 0, -720), 1, RotateMode.FastBeyond360).SetLoops(-1);
            }
            if (isPrevent)
            {
                // SetAsLastSibling moves the overlay to the end of the canvas's children so it
                // draws above the other UI. Restart starts the spin again from its initial
                // rotation.
                LoadingObj.transform.SetAsLastSibling();
                LoadingObj.SetActive(true);
                _loadingT.Restart();
            }

            UnityWebRequest uwr = UnityWebRequest.Get(url);
            // UnityWebRequest.timeout is in seconds (20 by default here); 0 means no timeout.
            uwr.timeout = timeout;

            // The coroutine resumes only after the request completes, fails or times out.
            yield return uwr.SendWebRequest();

            // Hidden whatever isPrevent was and whatever the outcome. The object is shared, so the
            // first request to finish hides it even while another request that showed it is still
            // pending.
            LoadingObj.SetActive(false);

            // isHttpError is true for status codes of 400 and above. For example, a 404 or 500
            // goes to the failure callback, with the response body still readable from the
            // request. isNetworkError covers connection, DNS and timeout failures.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                LogUtils.LogError(uwr.error + "，异常地址：" + url);
                if (null != requestFailCallback && null != requestFailCallback.Target)
                {
                    requestFailCallback(uwr);
                }
            }
            else
            {
                if (null != requestSuccessCallback && null != requestSuccessCallback.Target)
                {
                    requestSuccessCallback(uwr);
                }
            }
        }

        /// <summary>
        /// Posts a WWWForm, usually one from GetParamSrc. Unlike the GET path, a failed response
        /// also opens a tip through TipsManager before the failure callback runs. By default the
        /// overlay is shown.
        /// </summary>
        public static void SendHttpPostRequest(string url, WWWForm wwwf, Action<UnityWebRequest> requestSuccessCallback = null, bool isPrevent = true, Action<UnityWebRequest> requestFailCallback = null, int timeout = 20)
        {
            if (!IsNetworkConnecting())
            {
                if (null != requestFailCallback && null != requestFailCallback.Target)
                {
                    requestFailCallback(null);
                }
                return;
            }
            ApplicationController.Instance.StartCoroutine(SendHttpPostRequestAc(url, wwwf, requestSuccessCallback, isPrevent, requestFailCallback, timeout));
        }
        private static IEnumerator SendHttpPostRequestAc(string url, WWWForm wwwf, Action<UnityWebRequest> requestSuccessCallback, bool isPrevent, Action<UnityWebRequest> requestFailCallback, int timeout)
        {
            LogUtils.Log("发起Post请求，URL：" + url);

            if (LoadingObj == null)
            {
                LoadingObj = GameObject.Instantiate(Resources.Load<GameObject>("loading"), ApplicationController.Instance.MainCanvas.transform);
                LoadingObj.SetActive(false);
                _loadingT.SetAutoKill(false);
                _loadingT = LoadingObj.transform.GetChild(0).DORotate(new Vector3(0, 0, -720), 1, RotateMode.FastBeyond360).SetLoops(-1);
            }
            if (isPrevent)
            {
                LoadingObj.transform.SetAsLastSibling();
                LoadingObj.SetActive(true);
                _loadingT.Restart();
            }

            UnityWebRequest uwr = UnityWebRequest.Post(url, wwwf);

            uwr.timeout = timeout;

            yield return uwr.SendWebRequest();
            LoadingObj.SetActive(false);

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                // This tip opens even when a failure callback is supplied, so a caller that shows
                // its own message on failure produces two.
                TipsManager.Instance.OpenTips("网络异常或者服务器出错，请重新启动应用再试");
                LogUtils.LogError(uwr.error + "，异常地址：" + url);
                if (null != requestFailCallback && null != requestFailCallback.Target)
                {
                    requestFailCallback(uwr);
                }
            }
            else
            {
                if (null != requestSuccessCallback && null != requestSuccessCallback.Target)
                {
                    requestSuccessCallback(uwr);
                }
            }
        }

        /// <summary>
        /// Behaves like the WWWForm POST above, but by default shows no overlay. It also invokes
        /// any non-null callback, including one built from a static method, which the other
        /// overloads skip.
        /// </summary>
        public static void SendHttpPostRequest_(string url, WWWForm wwwf, Action<UnityWebRequest> requestSuccessCallback = null, bool isPrevent = false, Action<UnityWebRequest> requestFailCallback = null, int timeout = 20)
        {
            if (!IsNetworkConnecting())
            {
                if (null != requestFailCallback && null != requestFailCallback.Target)
                {
                    requestFailCallback(null);
                }
                return;
            }
            ApplicationController.Instance.StartCoroutine(SendHttpPostRequestAc_(url, wwwf, requestSuccessCallback, isPrevent, requestFailCallback, timeout));
        }
        private static IEnumerator SendHttpPostRequestAc_(string url, WWWForm wwwf, Action<UnityWebRequest> requestSuccessCallback, bool isPrevent, Action<UnityWebRequest> requestFailCallback, int timeout)
        {
            LogUtils.Log("发起Post请求，URL：" + url);

            if (LoadingObj == null)
            {
                LoadingObj = GameObject.Instantiate(Resources.Load<GameObject>("loading"), ApplicationController.Instance.MainCanvas.transform);
                LoadingObj.SetActive(false);
                _loadingT.SetAutoKill(false);
                _loadingT = LoadingObj.transform.GetChild(0).DORotate(new Vector3(0, 0, -720), 1, RotateMode.FastBeyond360).SetLoops(-1);
            }
            if (isPrevent)
            {
                LoadingObj.transform.SetAsLastSibling();
                LoadingObj.SetActive(true);
                _loadingT.Restart();
            }

            UnityWebRequest uwr = UnityWebRequest.Post(url, wwwf);

            uwr.timeout = timeout;

            yield return uwr.SendWebRequest();

            LoadingObj.SetActive(false);

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                TipsManager.Instance.OpenTips("网络异常或者服务器出错，请重新启动应用再试");
                LogUtils.LogError(uwr.error + "，异常地址：" + url);
                // Only null is checked here, so static-method callbacks run, unlike in the other
                // coroutines.
                if (null != requestFailCallback)
                {
                    requestFailCallback(uwr);
                }
            }
            else
            {
                if (null != requestSuccessCallback)
                {
                    requestSuccessCallback(uwr);
                }
            }
        }

        /// <summary>
        /// Carries two ints that are handed unchanged to whichever callback runs; when offline the
        /// failure callback gets (null, param1, param2). Shows the overlay by default and opens no
        /// tip on failure.
        /// </summary>
        public static void SendHttpPostRequest(string url, WWWForm wwwf, int param1, int param2, Action<UnityWebRequest, int, int> requestSuccessCallback = null, bool isPrevent = true, Action<UnityWebRequest, int, int> requestFailCallback = null, int timeout = 20)
        {
            if (!IsNetworkConnecting())
            {
                if (null != requestFailCallback && null != requestFailCallback.Target)
                {
                    requestFailCallback(null, param1, param2);
                }
                return;
            }
            ApplicationController.Instance.StartCoroutine(SendHttpPostRequestAc(url, wwwf, param1, param2, requestSuccessCallback, isPrevent, requestFailCallback, timeout));
        }

        private static IEnumerator SendHttpPostRequestAc(string url, WWWForm wwwf, int param1, int param2, Action<UnityWebRequest, int, int> requestSuccessCallback, bool isPrevent, Action<UnityWebRequest, int, int> requestFailCallback, int timeout)
        {
            LogUtils.Log("发起Post请求，URL：" + url);

            if (LoadingObj == null)
            {
                LoadingObj = GameObject.Instantiate(Resources.Load<GameObject>("loading"), ApplicationController.Instance.MainCanvas.transform);
                LoadingObj.SetActive(false);
                _loadingT.SetAutoKill(false);
                _loadingT = LoadingObj.transform.GetChild(0).DORotate(new Vector3(0, 0, -720), 1, RotateMode.FastBeyond360).SetLoops(-1);
            }
            if (isPrevent)
            {

                // Writes an error-level log line each time this overload shows the overlay.
                Debug.LogError("loading ");
                LoadingObj.transform.SetAsLastSibling();
                LoadingObj.SetActive(true);
                _loadingT.Restart();
            }

            UnityWebRequest uwr = UnityWebRequest.Post(url, wwwf);

            uwr.timeout = timeout;

            yield return uwr.SendWebRequest();

            LoadingObj.SetActive(false);

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                LogUtils.LogError(uwr.error + "，异常地址：" + url);
                if (null != requestFailCallback && null != requestFailCallback.Target)
                {
                    requestFailCallback(uwr, param1, param2);
                }
            }
            else
            {
                if (null != requestSuccessCallback && null != requestSuccessCallback.Target)
                {
                    requestSuccessCallback(uwr, param1, param2);
                }
            }
        }

        /// <summary>
        /// Same as the int pair overload but carries two strings, and by default shows no overlay.
        /// </summary>
        public static void SendHttpPostRequest(string url, WWWForm wwwf, string param1, string param2, Action<UnityWebRequest, string, string> requestSuccessCallback = null, bool isPrevent = false, Action<UnityWebRequest, string, string> requestFailCallback = null, int timeout = 20)
        {
            if (!IsNetworkConnecting())
            {
                if (null != requestFailCallback && null != requestFailCallback.Target)
                {
                    requestFailCallback(null, param1, param2);
                }
                return;
            }
            ApplicationController.Instance.StartCoroutine(SendHttpPostRequestAc(url, wwwf, param1, param2, requestSuccessCallback, isPrevent, requestFailCallback, timeout));
        }

        private static IEnumerator SendHttpPostRequestAc(string url, WWWForm wwwf, string param1, string param2, Action<UnityWebRequest, string, string> requestSuccessCallback, bool isPrevent, Action<UnityWebRequest, string, string> requestFailCallback, int timeout)
        {
            LogUtils.Log("发起Post请求，URL：" + url);

            if (LoadingObj == null)
            {
                LoadingObj = GameObject.Instantiate(Resources.Load<GameObject>("loading"), ApplicationController.Instance.MainCanvas.transform);
                LoadingObj.SetActive(false);
                _loadingT.SetAutoKill(false);
                _loadingT = LoadingObj.transform.GetChild(0).DORotate(new Vector3(0, 0, -720), 1, RotateMode.FastBeyond360).SetLoops(-1);
            }
            if (isPrevent)
            {
                LoadingObj.transform.SetAsLastSibling();
                LoadingObj.SetActive(true);
                _loadingT.Restart();
            }

            UnityWebRequest uwr = UnityWebRequest.Post(url, wwwf);

            uwr.timeout = timeout;

            yield return uwr.SendWebRequest();

            LoadingObj.SetActive(false);

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                LogUtils.LogError(uwr.error + "，异常地址：" + url);
                if (null != requestFailCallback && null != requestFailCallback.Target)
                {
                    requestFailCallback(uwr, param1, param2);
                }
            }
            else
            {
                if (null != requestSuccessCallback && null != requestSuccessCallback.Target)
                {
                    requestSuccessCallback(uwr, param1, param2);
                }
            }
        }

        /// <summary>
        /// Carries one int that is passed unchanged to the callbacks. Shows the overlay by default
        /// and opens no tip on failure.
        /// </summary>
        public static void SendHttpPostRequest(string url, WWWForm wwwf, int param1, Action<UnityWebRequest, int> requestSuccessCallback = null, bool isPrevent = true, Action<UnityWebRequest, int> requestFailCallback = null, int timeout = 20)
        {
            if (!IsNetworkConnecting())
            {
                if (null != requestFailCallback && null != requestFailCallback.Target)
                {
                    requestFailCallback(null, param1);
                }
                return;
            }
            ApplicationController.Instance.StartCoroutine(SendHttpPostRequestAc(url, wwwf, param1, requestSuccessCallback, isPrevent, requestFailCallback, timeout));
        }

        private static IEnumerator SendHttpPostRequestAc(string url, WWWForm wwwf, int param1, Action<UnityWebRequest, int> requestSuccessCallback, bool isPrevent, Action<UnityWebRequest, int> requestFailCallback, int timeout)
        {
            LogUtils.Log("发起Post请求，URL：" + url);

            if (LoadingObj == null)
            {
                LoadingObj = GameObject.Instantiate(Resources.Load<GameObject>("loading"), ApplicationController.Instance.MainCanvas.transform);
                LoadingObj.SetActive(false);
                _loadingT.SetAutoKill(false);
                _loadingT = LoadingObj.transform.GetChild(0).DORotate(new Vector3(0, 0, -720), 1, RotateMode.FastBeyond360).SetLoops(-1);
            }
            if (isPrevent)
            {
                LoadingObj.transform.SetAsLastSibling();
                LoadingObj.SetActive(true);
                _loadingT.Restart();
            }

            UnityWebRequest uwr = UnityWebRequest.Post(url, wwwf);

            uwr.timeout = timeout;

            yield return uwr.SendWebRequest();

            LoadingObj.SetActive(false);

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                LogUtils.LogError(uwr.error + "，异常地址：" + url);
                if (null != requestFailCallback && null != requestFailCallback.Target)
                {
                    requestFailCallback(uwr, param1);
                }
            }
            else
            {
                if (null != requestSuccessCallback && null != requestSuccessCallback.Target)
                {
                    requestSuccessCallback(uwr, param1);
                }
            }
        }

        /// <summary>
        /// Sends postData through UnityWebRequest.Post(url, string). No timestamp or sign field is
        /// added here, and by default no overlay is shown.
        /// </summary>
        public static void SendHttpPostRequest(string url, string postData, Action<UnityWebRequest> requestSuccessCallback = null, bool isPrevent = false, Action<UnityWebRequest> requestFailCallback = null, int timeout = 20)
        {
            if (!IsNetworkConnecting())
            {
                if (null != requestFailCallback && null != requestFailCallback.Target)
                {
                    requestFailCallback(null);
                }
                return;
            }
            ApplicationController.Instance.StartCoroutine(SendHttpPostRequestAc(url, postData, requestSuccessCallback, isPrevent, requestFailCallback, timeout));
        }

        private static IEnumerator SendHttpPostRequestAc(string url, string postData, Action<UnityWebRequest> requestSuccessCallback, bool isPrevent, Action<UnityWebRequest> requestFailCallback, int timeout)
        {
            LogUtils.Log("发起Post请求，URL：" + url);

            if (LoadingObj == null)
            {
                LoadingObj = GameObject.Instantiate(Resources.Load<GameObject>("loading"), ApplicationController.Instance.MainCanvas.transform);
                LoadingObj.SetActive(false);
                _loadingT.SetAutoKill(false);
                _loadingT = LoadingObj.transform.GetChild(0).DORotate(new Vector3(0, 0, -720), 1, RotateMode.FastBeyond360).SetLoops(-1);
            }
            if (isPrevent)
            {
                LoadingObj.transform.SetAsLastSibling();
                LoadingObj.SetActive(true);
                _loadingT.Restart();
            }

            UnityWebRequest uwr = UnityWebRequest.Post(url, postData);

            uwr.timeout = timeout;

            yield return uwr.SendWebRequest();

            LoadingObj.SetActive(false);

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                LogUtils.LogError(uwr.error + "，异常地址：" + url);
                if (null != requestFailCallback && null != requestFailCallback.Target)
                {
                    requestFailCallback(uwr);
                }
            }
            else
            {
                if (null != requestSuccessCallback && null != requestSuccessCallback.Target)
                {
                    requestSuccessCallback(uwr);
                }
            }
        }

        /// <summary>
        /// Returns a coroutine that the caller must start. It checks no reachability and shows no
        /// overlay. The callback gets null for an empty url, a failed request, or an exception
        /// while decoding or caching.
        /// </summary>
        public static IEnumerator DownloadImage(string url, Action<Sprite> callback = null, string path = null)
        {
            if (string.IsNullOrEmpty(url))
            {
                callback?.Invoke(null);
                yield break;
            }

            UnityWebRequest uwr = UnityWebRequest.Get(url);
            uwr.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
            yield return uwr.SendWebRequest();

            if (uwr.isHttpError || uwr.isNetworkError)
            {
                LogUtils.Log("下载失败1：url: " + url + ", error: " + uwr.error);
                callback?.Invoke(null);
                yield break;
            }

            try
            {
                var datas = uwr.downloadHandler.data;
                int width = 100;
                int height = 100;
                // 100×100 is only a starting size: LoadImage resizes the texture to that of the
                // decoded PNG or JPG data.
                Texture2D t = new Texture2D(width, height);
                t.LoadImage(datas);
                if (!string.IsNullOrEmpty(path))
                {
                    // path is joined to ConstantUtils.TemproryCacheTexturePath by plain
                    // concatenation, so one of them must supply the separator. For example, base
                    // "Cache/" and path "avatars/7.png" give "Cache/avatars/7.png", and the
                    // "Cache/avatars" folder is created if it is missing.
                    string des = ConstantUtils.TemproryCacheTexturePath + path;
                    string dir = Path.GetDirectoryName(des);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    // The file is always re-encoded as PNG, whatever the downloaded format or the
                    // extension in path. An I/O error here goes to the catch, so the callback gets
                    // null even though the download succeeded.
                    File.WriteAllBytes(des, t.EncodeToPNG());
                }

                // If the sprite conversion throws, the catch also reports null.
                Sprite sp = MiscUtils.TextureToSprite(t);

                callback?.Invoke(sp);
            }
            catch (Exception e)
            {
                LogUtils.Log("下载失败2：url: " + url + ", error: " + e.Message);
                callback?.Invoke(null);
            }
        }

        /// <summary>
        /// Gives back the texture itself instead of a sprite. Both DownloadImage overloads take
        /// (string, callback, string). A call with no callback, or with a lambda whose body
        /// compiles for both Sprite and Texture2D, is therefore ambiguous, so give the lambda
        /// parameter an explicit type.
        /// </summary>
        public static IEnumerator DownloadImage(string url, Action<Texture2D> callback = null, string path = null)
        {
            if (string.IsNullOrEmpty(url))
            {
                callback?.Invoke(null);
                yield break;
            }

            UnityWebRequest uwr = UnityWebRequest.Get(url);
            uwr.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
            yield return uwr.SendWebRequest();

            if (uwr.isHttpError || uwr.isNetworkError)
            {
                LogUtils.Log("下载失败：url: " + url + ", error: " + uwr.error);
                callback?.Invoke(null);
                yield break;
            }

            try
            {
                var datas = uwr.downloadHandler.data;
                int width = 100;
                int height = 100;
                Texture2D t = new Texture2D(width, height);
                t.LoadImage(datas);
                if (!string.IsNullOrEmpty(path))
                {
                    string des = ConstantUtils.TemproryCacheTexturePath + path;
                    string dir = Path.GetDirectoryName(des);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    File.WriteAllBytes(des, t.EncodeToPNG());
                }

                callback?.Invoke(t);
            }
            catch (Exception e)
            {
                LogUtils.Log("下载失败：url: " + url + ", error: " + e.Message);
                callback?.Invoke(null);
            }
        }

        /// <summary>
        /// The callback gets (text, name), with name returned unchanged so that one callback can
        /// tell several downloads apart. The text is null for an empty url, a failed request or an
        /// exception.
        /// </summary>
        public static IEnumerator DownloadText(string url, Action<string, string> callback = null, string name = null)
        {
            if (string.IsNullOrEmpty(url))
            {
                callback?.Invoke(null, name);
                yield break;
            }

            // The url-only constructor defaults to GET and creates no download handler. Without
            // this buffer the response body would not be kept.
            UnityWebRequest uwr = new UnityWebRequest(url)
            {
                downloadHandler = new DownloadHandlerBuffer()
            };
            yield return uwr.SendWebRequest();

            if (uwr.isHttpError || uwr.isNetworkError)
            {
                LogUtils.Log("下载配置文件超时");
                callback?.Invoke(null, name);
                yield break;
            }

            try
            {
                string str = Encoding.UTF8.GetString(uwr.downloadHandler.data).TrimStart('\uFEFF');

                callback?.Invoke(str, name);
            }
            catch (Exception e)
            {
                LogUtils.Log("下载失败：url: " + url + ", error: " + e.Message);
                callback?.Invoke(null, name);
            }
        }

        /// <summary>
        /// Image download that hands the caller's param back with the sprite, or with null on any
        /// failure. It decodes and caches the same way as DownloadImage.
        /// </summary>
        public static IEnumerator DownloadImageWithParam(string url, Action<Sprite, object> callback, object param, string path = null)
        {
            if (string.IsNullOrEmpty(url))
            {
                if (null != callback)
                {
                    callback(null, param);
                }
                yield break;
            }

            // The url-only constructor defaults to GET; the buffer handler is assigned so the
            // image bytes are kept.
            UnityWebRequest uwr = new UnityWebRequest(url);
            uwr.downloadHandler = new DownloadHandlerBuffer();
            yield return uwr.SendWebRequest();

            Sprite sp = null;

            if (uwr.isHttpError || uwr.isNetworkError)
            {
                LogUtils.Log("下载失败：url: " + url + ", error: " + uwr.error);
                if (null != callback)
                {
                    callback(null, param);
                }
            }
            else
            {
                try
                {
                    var datas = uwr.downloadHandler.data;
                    int width = 100;
                    int height = 100;
                    Texture2D t = new Texture2D(width, height);
                    t.LoadImage(datas);
                    if (!string.IsNullOrEmpty(path))
                    {
                        string des = ConstantUtils.TemproryCacheTexturePath + path;
                        string dir = Path.GetDirectoryName(des);
                        if (!Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }
                        File.WriteAllBytes(des, t.EncodeToPNG());
                    }

                    sp = MiscUtils.TextureToSprite(t);


                    if (null != callback)
                    {
                        callback(sp, param);
                    }
                }

                catch (Exception e)
                {
                    LogUtils.Log("下载失败：url: " + url + ", error: " + e.Message);
                    if (null != callback)
                    {
                        callback(null, param);
                    }
                }
            }
        }

        public static WWWForm GetParamSrc(Dictionary<string, string> paramsMap)
        {
            WWWForm wwwf = new WWWForm();
            //加入时间戳
            if (!paramsMap.ContainsKey("timestamp"))
            {
                // Changes the caller's dictionary: any timestamp passed in is overwritten with the
                // current value from DateUtils.GetCurMillioneStamp, and the map keeps it after
                // return.
                paramsMap.Add("timestamp", DateUtils.GetCurMillioneStamp().ToString());
            }
            else
            {
                paramsMap["timestamp"] = DateUtils.GetCurMillioneStamp().ToString();
            }

            StringBuilder sum = new StringBuilder();

            // Sorting by ComparerASCII gives the form fields and the signed text the same key
            // order, so the same fields always produce the same string. For example, {"uid":"7"}
            // plus timestamp T, with keys ordered timestamp then uid, builds "timestamp=T&uid=7&".
            var maps = paramsMap.OrderBy(x => x.Key, new ComparerASCII()).ToDictionary(x => x.Key, y => y.Value);
            foreach (var map in maps)
            {
                var key = map.Key;
                var value = map.Value;

                wwwf.AddField(key, value);
                sum.Append(key + "=" + value + "&");
            }

            // Substring drops the trailing '&', giving "timestamp=T&uid=7". The map always holds
            // at least timestamp, so the text is never empty and Length - 1 never goes negative.
            // Values are joined raw, without URL escaping. The sign field is added after signing,
            // so it is not part of the signed text.
            string sign = RSAUtils.RSASignJavaBouncyCastle(sum.ToString().Substring(0, sum.ToString().Length - 1), "UTF-8");

            wwwf.AddField("sign", sign);

            MiscUtils.LogDictionary(paramsMap);
            return wwwf;
        }

        /// <summary>
        /// sign签名
        /// </summary>
        private static Dictionary<string, string> _tmp = new Dictionary<string, string>();
        /// <summary>
        /// Single-field signed form built in the shared _tmp, which is cleared at the start of each
        /// call. If paramName is "timestamp", the second Add throws ArgumentException for the
        /// duplicate key. For example, ("id","5") signs "id=5&amp;timestamp=T" when ComparerASCII
        /// puts id first.
        /// </summary>
        public static WWWForm GetParamSrc(string paramName, string value)
        {
            WWWForm wwwf = new WWWForm();
            _tmp.Clear();
            _tmp.Add(paramName, value);
            _tmp.Add("timestamp", DateUtils.GetCurMillioneStamp().ToString());
            StringBuilder sum = new StringBuilder();

            var maps = _tmp.OrderBy(x => x.Key, new ComparerASCII()).ToDictionary(x => x.Key, y => y.Value);
            foreach (var map in maps)
            {
                var key = map.Key;
                var fieldValue = map.Value;

                wwwf.AddField(key, fieldValue);
                sum.Append(key + "=" + fieldValue + "&");
            }

            string sign = RSAUtils.RSASignJavaBouncyCastle(sum.ToString().Substring(0, sum.ToString().Length - 1), "UTF-8");

            wwwf.AddField("sign", sign);

            return wwwf;
        }

        /// <summary>
        /// sign签名
        /// </summary>
        public static WWWForm GetParamSrc()
        {
            // Signs only the timestamp, so the signed text is "timestamp=T" and the form carries
            // just timestamp and sign. It also reuses and clears _tmp.
            WWWForm wwwf = new WWWForm();
            _tmp.Clear();
            _tmp.Add("timestamp", DateUtils.GetCurMillioneStamp().ToString());
            StringBuilder sum = new StringBuilder();

            var maps = _tmp.OrderBy(x => x.Key, new ComparerASCII()).ToDictionary(x => x.Key, y => y.Value);
            foreach (var map in maps)
            {
                var key = map.Key;
                var fieldValue = map.Value;

                wwwf.AddField(key, fieldValue);
                sum.Append(key + "=" + fieldValue + "&");
            }

            string sign = RSAUtils.RSASignJavaBouncyCastle(sum.ToString().Substring(0, sum.ToString().Length - 1), "UTF-8");

            wwwf.AddField("sign", sign);
            return wwwf;
        }

        /// <summary>
        /// Returns true only when "code", as read by TryGetString, is exactly the string "200". A
        /// null jd returns false with no tip. Any other code opens a tip with the response's
        /// "message" and returns false. jd is never reassigned here.
        /// </summary>
        public static bool ValidateResponse(ref JsonData jd)
        {
            if (null != jd)
            {
                var code = jd.TryGetString("code");
                if (code == "200")
                {
                    return true;
                }
                else
                {
                    TipsManager.Instance.OpenTips(StringUtils.Format("{0}", jd.TryGetString("message")));
                }
            }
            return false;
        }
    }
}
