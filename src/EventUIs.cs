/*
 * Popup for a random event that the player clears either by paying diamonds or by watching a video
 * ad. SetProperties stores the EventItemModel and fills the texts. The clear or free button
 * records the diamond cost (the model's price or 0), then RequestClearEvent posts the event id
 * with type 2 or 1. When the server accepts, EventCallback speeds up the fish on the main form for
 * the event's duration, deducts the recorded cost and counts the event for today. The form closes
 * whether or not the request succeeded.
 */
using System;
using System.Collections.Generic;
using UIGF;
using UnityEngine;
using UnityEngine.UI;

public class EventUIs : BaseUIForm
{
    [SerializeField] GameObject _objTitle1;
    [SerializeField] GameObject _objTitle2;
    [SerializeField] GameObject _objTitle3;
    [SerializeField] GameObject _objTitle4;
    [SerializeField] GameObject _btnClear;
    [SerializeField] GameObject _btnFree;
    [SerializeField] Text _txtDesc;
    [SerializeField] Text _txtPrice;
    [SerializeField] Text _txtBtn;
    [SerializeField] Image _imgObj;
    [SerializeField] RawImage _imgCloseNormal;
    [SerializeField] RawImage _imgClosePress;

    EventItemModel _model;
    MainUIs _ui;
    private int _diamondCons;

    public override void Init()
    {
        base.Init();
        // Looked up once here and used later by EventCallback for FishSpeedUp.
        _ui = UIGF.UIManager.Instance.GetExistsUiForm<MainUIs>();
        BindListener();
        ADManager.Instance.SetBannerRect(0, 0, 0, 0, true);
    }
    public override void Open()
    {
        base.Open();

        ADManager.Instance.LoadBanner();
    }

    public void BindListener()
    {
        // The close image acts as a button: pointer down shows the pressed image, and pointer up
        // hides it and closes the form.
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerDown = (GameObject a) =>
        {
            ClosePointer(true);
        };
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerUp = (GameObject a) =>
        {
            ClosePointer(false);
        };
        UGUIEventListener.Get(_btnClear).onClick = ClearClick;
        UGUIEventListener.Get(_btnFree).onClick = FreeClick;
        // In check mode the free video button is hidden and the clear button moves halfway toward
        // it. For example, clear at x=-200 and free at x=200 puts clear at x=0.
        if (UserInfoModel.IsInCheck)
        {
            _btnFree.SetActive(false);
            _btnClear.transform.position += (_btnFree.transform.position - _btnClear.transform.position) / 2f;
        }
        else
        {
            _btnFree.SetActive(true);
        }
    }

    private void ClosePointer(bool isDown)
    {
        _imgClosePress.gameObject.SetActive(isDown);
        if (!isDown)
        {
            Close();
        }
    }

    public void SetProperties(EventItemModel model, Sprite spr)
    {
        _model = model;
        _txtDesc.text = model.Desc;
        _txtPrice.text = model.Diamond.ToString();
        _txtBtn.text = model.BtnText;
        _imgObj.sprite = spr;
    }

    private void ClearClick(GameObject go)
    {
        _diamondCons = _model.Diamond;
        // Only a local balance check; diamonds are deducted later, in EventCallback, after the
        // server accepts.
        if (UserInfoModel.Instance.CurDiamonds >= _model.Diamond)
        {
            ThirdPartySdkManager.Instance.UmengCollect(Anlytics.Drif_bottle_clean_Diamonds);
            RequestClearEvent(2);
        }
        else
        {
            TipsManager.Instance.OpenTips("钻石不足");
        }
    }

    private void FreeClick(GameObject go)
    {
        _diamondCons = 0;
        ADManager.Instance.ShowVideoAd(ADCallback);
    }
    /// <summary>
    /// An ad that was not completed sends nothing and leaves the form open.
    /// </summary>
    private void ADCallback(bool isCom)
    {
        if (isCom)
        {
            ThirdPartySdkManager.Instance.UmengCollect(Anlytics.Drift_bottle_cleanfree);
            RequestClearEvent(1);
        }
    }

    private void RequestClearEvent(int type)
    {
        Dictionary<string, string> clearParam = new Dictionary<string, string>();
        clearParam.Add("uid", UserInfoModel.Instance.UserId);
        clearParam.Add("id", _model.Id.ToString());
        clearParam.Add("type", type.ToString());
        Utils.NetworkUtils.SendHttpPostRequest("https://api.fishgame.example/api/coin/randEvent", Utils.NetworkUtils.GetParamSrc(clearParam), EventCallback);
    }

    private void EventCallback(UnityEngine.Networking.UnityWebRequest uwr)
    {
        bool success = false;
        var model = UserInfoModel.Instance;
        var resTxt = uwr.downloadHandler.text;

        try
        {
            var respJson = LitJson.JsonMapper.ToObject(resTxt);
            if (Utils.NetworkUtils.ValidateResponse(ref respJson))
            {
                success = true;
            }
        }
        catch (Exception ex)
        {
            LogUtils.Log(ex.Message);
        }

        // On failure nothing is deducted and the event is not counted.
        if (success)
        {
            _ui.FishSpeedUp(_model.Duration, false);
            model.AddDiamonds(-_diamondCons);
            model.TodayEventGetCount++;
        }
        Close();
    }
}
