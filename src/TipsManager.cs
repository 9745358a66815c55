/*
 * Keeps one persistent instance that shows short tips and a loading overlay on the main canvas. It
 * loads the Tips prefab in Init, creates a single tip on first use and reuses it after that.
 * OpenLoading builds the overlay on first call, brings it to the front and restarts its spin,
 * while CloseLoading only hides it.
 */
using DG.Tweening;
using UnityEngine;

public class TipsManager : MonoBehaviour
{
    /// <summary>
    /// Static, so one overlay is shared by all callers.
    /// </summary>
    public static GameObject LoadingObj;
    private static TipsManager _instance;
    public static TipsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject();
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TipsManager>();
                go.name = _instance.GetType().ToString();
                _instance.Init();
            }
            return _instance;
        }
    }
    private Tips _prefTips;
    private Tips _tip;
    /// <summary>
    /// Infinite rotation tween on the overlay's first child, restarted on every OpenLoading.
    /// </summary>
    private static Tween _loadingT;

    private void Init()
    {
        _prefTips = Resources.Load<Tips>("Tips");
    }

    public void CloseLoading()
    {
        if (LoadingObj != null)
        {
            LoadingObj.SetActive(false);
        }
    }

    public void OpenLoading()
    {
        if (LoadingObj == null)
        {
            // Created hidden under the main canvas; ApplicationController.Instance.MainCanvas must
            // exist by then.
            LoadingObj = Instantiate(Resources.Load<GameObject>("loading"), ApplicationController.Instance.MainCanvas.transform);
            LoadingObj.SetActive(false);
            _loadingT.SetAutoKill(false);
            // Turns -720 degrees per second; FastBeyond360 makes it spin the full two turns
            // instead of taking the shortest path, and SetLoops(-1) repeats it without end.
            _loadingT = LoadingObj.transform.GetChild(0).DORotate(Vector3.forward * -720, 1f, RotateMode.FastBeyond360).SetLoops(-1);
        }
        // Moves the overlay to last sibling so it draws above everything else on the canvas.
        LoadingObj.transform.SetAsLastSibling();
        LoadingObj.SetActive(true);
        _loadingT.Restart();
    }
    public void OpenTips(string tipsText)
    {
        if (_tip == null)
        {
            // Only one tip object is ever created; later calls just replace its text through
            // SetTips.
            _tip = Instantiate(_prefTips, ApplicationController.Instance.MainCanvas.transform);
        }
        _tip.SetTips(tipsText);
    }

    void Trash() { }
}
