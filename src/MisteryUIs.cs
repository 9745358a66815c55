/*
 * Upgrade dialog that shows a fish at its current level next to the next level. After a rewarded
 * video completes, it posts the upgrade to the server. On a valid reply it shows a tip and passes
 * the fish id to the callback given in SetProperties. It closes whether or not the upgrade went
 * through, and after each open its close button stays hidden behind a four-second countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using UIGF;
using LitJson;
using UnityEngine.Networking;
using Managers;
using Utils;

public class MisteryUIs : BaseUIForm
{
    [Header("按钮")]
    [SerializeField]
    private GameObject _btnClose;//关闭按钮
    [SerializeField]
    private GameObject _btnWatch;//观看按钮
    [SerializeField]
    private Text _txtBtnClose;
    [SerializeField]
    private RectTransform _traFlash;

    [SerializeField]
    private Image _imgNowFish;
    [SerializeField]
    private Image _imgUpFish;
    [SerializeField]
    private Text _txtNowFish;
    [SerializeField]
    private Text _txtUpFish;

    private Action<string> _upgradeCallback;
    /// <summary>
    /// Holds level + 1 and is sent as the "fishId" parameter, while newFishId goes out as
    /// "newFishId".
    /// </summary>
    private int newLevel = 0;
    private string newFishId = "";

    public override void Init()
    {
        base.Init();
        BindListener();
        // Turns the flash graphic one full circle every five seconds at constant speed; a loop
        // count of -1 repeats it forever.
        _traFlash.DORotate(new Vector3(0, 0, 360), 5f, RotateMode.FastBeyond360)
            .SetEase(Ease.Linear)
            .SetLoops(-1);
    }

    public override void Open()
    {
        base.Open();
        // The watch button is hidden while UserInfoModel.IsInCheck is set.
        UGUIEventListener.Get(_btnWatch).onClick = WatchClick;
        _btnWatch.SetActive(!UserInfoModel.IsInCheck);
        StartCoroutine(SetCloseStat());
    }

    public void SetProperties(int level, string fishId, Action<string> callback)
    {
        _upgradeCallback = callback;
        newLevel = level + 1;
        this.newFishId = fishId;

        _imgNowFish.sprite = AssetManager.Instance.GetFishByName(StringUtils.Format("yu{0}_a", level));
        _imgUpFish.sprite = AssetManager.Instance.GetFishByName(StringUtils.Format("yu{0}_a", level + 1));

        _txtNowFish.text = StringUtils.Format("Lv. {0}", level);
        _txtUpFish.text = StringUtils.Format("Lv. {0}", level + 1);
    }

    private void WatchClick(GameObject go)
    {
        ADManager.Instance.ShowVideoAd(ADWatchCallback, false);
    }

    private void ADWatchCallback(bool isCom)
    {
        // Nothing is sent unless the video reports completion.
        if (isCom)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("uid", UserInfoModel.Instance.UserId);
            dic.Add("newFishId", newFishId.ToString());
            dic.Add("fishId", newLevel.ToString());
            NetworkUtils.SendHttpPostRequest(
                "https://api.fishgame.example/api/fish/meeting",
                NetworkUtils.GetParamSrc(dic),
                MisteryUpdateCallback);
        }
    }

    private void MisteryUpdateCallback(UnityWebRequest uwr)
    {
        bool isCanUp = false;

        try
        {
            JsonData response = JsonMapper.ToObject(uwr.downloadHandler.text);
			Debug.LogError(uwr.downloadHandler.text);
			if (NetworkUtils.ValidateResponse(ref response))
            {
                isCanUp = true;
            }
        }
        catch (Exception ex)
        {
            LogUtils.LogError(ex.Message);
        }

        // Only a reply that passes ValidateResponse counts as success. A parse error is logged and
        // the dialog just closes.
        if (isCanUp)
        {
            TipsManager.Instance.OpenTips("升级成功!");
            _upgradeCallback?.Invoke(newFishId);
        }

        Close();
    }

    private void BindListener()
    {
        UGUIEventListener.Get(_btnClose).onClick = (go) =>
        {
            Close();
        };
    }

    private IEnumerator SetCloseStat()
    {
        _btnClose.SetActive(false);
        _txtBtnClose.gameObject.SetActive(true);
        _txtBtnClose.text = "4";
        // Shows 4, 3, 2, 1 and then 0 at one-second steps, then swaps the countdown text for the
        // real close button.
        int second = 4;
        while (second > 0)
        {
            yield return WaitforUtils.WaitForSeconds(1f);
            --second;
            _txtBtnClose.text = second.ToString();
        }
        _txtBtnClose.gameObject.SetActive(false);
        _btnClose.gameObject.SetActive(true);
    }
}
