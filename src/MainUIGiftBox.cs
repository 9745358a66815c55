/*
 * Drives a gift box on the main screen that shakes until tapped, opens with an animation, then
 * claims its gift from the server. SetData must run before a click, since the click and response
 * code read _giftData. A type 1 box requests the gift as soon as its lid animation finishes. Other
 * types instead show a diamond button. A later tap on that button opens a reward form, and the
 * request is sent only when its video completes. A valid response either hands a new fish to the
 * main UI at the box's slot, or adds diamonds and frees the slot, and then destroys the box.
 */
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using Managers;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Utils;

public class MainUIGiftBox : MonoBehaviour
{
    [SerializeField]
    private RectTransform _traBot;
    [SerializeField]
    private RectTransform _traTop;
    [SerializeField]
    private RectTransform _traLight;
    [SerializeField]
    private GameObject _btnDiamond;
    /// <summary>
    /// Blocks repeat taps while the lid animation and the request are in progress. It is cleared
    /// only when a type 1 request fails.
    /// </summary>
    private bool _isOpen;

    private void Start()
    {
        UGUIEventListener.Get(gameObject).onClick = ClickBox;
    }
    private GiftBox _giftData;
    Sequence se;

    public void SetData(GiftBox boxData)
    {
        _giftData = boxData;
        _traBot.gameObject.SetActive(true);
        _btnDiamond.gameObject.SetActive(false);

        // The sequence is reused, so each further SetData call appends another shake step to the
        // same loop.
        if (se == null)
        {
            se = DOTween.Sequence();
        }
        // After a 1s delay, the box rotates by -30 degrees on z and springs back with 5 vibrations
        // over 1s, looping forever.
        se.Append(_traBot.DOPunchRotation(new Vector3(0, 0, -30), 1, 5).SetDelay(1));
        se.SetLoops(-1);
    }

    private void SendGetGift()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("uid", UserInfoModel.Instance.UserId);
        dict.Add("giftId", _giftData.Id);
        MiscUtils.LogDictionary(dict);
        // Sends the user id and gift id as form fields. The response handler checks validity
        // itself.
        NetworkUtils.SendHttpPostRequest("https://game-api.example/api/fish/addGift", NetworkUtils.GetParamSrc(dict), RequestGetGiftCall, true, RequestGetGiftCall, 20);
    }

    private void RequestGetGiftCall(UnityWebRequest uwr)
    {
        // These defaults stay in place when parsing fails or a field is missing.
        bool isValid = false;
        int diamondCount = 0;
        string newFishId = "";
        int fishLevel = 0;
        try
        {
            JsonData jsonData = JsonMapper.ToObject(uwr.downloadHandler.text);
            isValid = NetworkUtils.ValidateResponse(ref jsonData);
            if (isValid)
            {
                jsonData = jsonData["data"];
                newFishId = jsonData.TryGetString("newFishId");
                int type = jsonData.TryGetInt("type");
                // giftNum is a diamond count for type 2 and a fish level for type 1. Other types
                // leave both at 0.
                if (type == 2)
                {
                    diamondCount = jsonData.TryGetInt("giftNum");
                }
                else if (type == 1)
                {
                    fishLevel = jsonData.TryGetInt("giftNum");
                }
            }
        }
        catch (System.Exception ex)
        {
            // The exception is logged, and the branches below run with whatever values were set
            // before it.
            LogUtils.LogError(ex.Message, true);
        }

        if (isValid)
        {
            var mainUI = UIGF.UIManager.Instance.GetExistsUiForm<MainUIs>();
            // An empty id or "0" means the gift holds no fish, so the diamond path runs instead.
            if (!string.IsNullOrEmpty(newFishId) && newFishId.ToLower() != "0")
            {
                mainUI.GetGiftFish(_giftData.PosIndex, newFishId, fishLevel);
            }
            else
            {
                UserInfoModel.Instance.AddDiamonds(diamondCount);
                mainUI.ReleaseEventPos(_giftData.PosIndex);
            }
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
        else if (_giftData.Type == 1)
        {
            gameObject.SetActive(true);
            _isOpen = false;
        }
    }

    private void ClickBox(GameObject go)
    {
        // The diamond button only appears after a non-type-1 box has been opened, so this is the
        // second tap.
        if (_btnDiamond.activeSelf)
        {
            var ui = UIGF.UIManager.Instance.OpenUiForm<ChestRewardUI>();
            ui.SetVideoDiamond(188, VideoCallback);
            return;
        }
        if (_isOpen)
        {
            return;
        }
        _isOpen = true;

        Sequence sqNormal = DOTween.Sequence();
        // The lid jumps twice and spins together over 0.2s.
        sqNormal.Append(_traTop.DOLocalJump(new Vector3(15.8f, -2.7f, 0), 50f, 2, 0.2f));
        sqNormal.Join(_traTop.DOLocalRotate(new Vector3(0, 0, -421), 0.2f));
        sqNormal.onComplete += delegate ()
        {
            _traLight.gameObject.SetActive(false);
            if (_giftData.Type == 1)
            {
                gameObject.SetActive(false);
                SendGetGift();
            }
            else
            {
                _traBot.gameObject.SetActive(false);
                _btnDiamond.SetActive(true);
            }
        };
        // The light appears 0.1s into the lid animation and is hidden again when it completes.
        Utils.UIUtils.DelayExeAction(0.1f, delegate ()
        {
            _traLight.gameObject.SetActive(true);
        });
    }

    private void VideoCallback(bool complete)
    {
        // A skipped or failed video claims nothing, and the button stays up for another try.
        if (complete)
        {
            SendGetGift();
        }
    }
}
public class GiftBox
{
    public string Id;
    public int Type;
    public int GiftNum;
    public int PosIndex;
}
