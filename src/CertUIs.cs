/*
 * Certificate screen with a share flow. It shows the user's avatar, nickname, level, date, coin
 * and diamond totals, and a QR code of the invite URL. Init binds the listeners, fills the
 * personal info and generates the QR sprite once, and SetData fills the description and totals.
 * Sharing opens a channel picker. Choosing QQ, WeChat friend or WeChat moments closes it, waits
 * half a second, hides the top bar and share button, captures the next frame and passes the image
 * to ShareManager, then restores both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIGF;
using Utils;

public class CertUIs : BaseUIForm
{
    [SerializeField]
    private Image _imgHead;

    [SerializeField]
    private Image _imgQrCode;

    [SerializeField]
    private Text _txtNick;

    [SerializeField]
    private Text _txtLevel;

    [SerializeField]
    private Text _txtDiamonds;

    [SerializeField]
    private Text _txtCoins;

    [SerializeField]
    private Text _txtDate;

    [SerializeField]
    private Text _txtCertDesc;

    [SerializeField]
    private GameObject _objTop;

    [SerializeField]
    private GameObject _objShareScene;

    [SerializeField]
    private GameObject _btnQQ;

    [SerializeField]
    private GameObject _btnWX;

    [SerializeField]
    private GameObject _btnPYQ;

    [SerializeField]
    private RawImage _imgCloseNormal;

    [SerializeField]
    private RawImage _imgClosePress;

    [SerializeField]
    private GameObject _btnShare;

    /// <summary>
    /// The leading text uses fully transparent white, so it takes up space as an indent without
    /// being seen.
    /// </summary>
    private const string CertFormat = "<color=#FFFFFF00>缩进</color>{0}";

    private const string TimeForm = "养鱼专业户\n{0}";

    /// <summary>
    /// Pixel width and height of the QR texture, passed to the encoder in Init.
    /// </summary>
    public int QRCodeWidth = 200;

    public int QRCodeHeight = 200;

    public void BindListener()
    {
        UGUIEventListener.Get(_btnShare).onClick = ShareClick;
        // Pressing the close image shows the pressed-state image. Releasing it hides that image
        // and closes the share picker.
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerDown = (GameObject a) => { ClosePointer(true); };
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerUp = (GameObject a) => { ClosePointer(false); };
        // The share type codes are 1 for moments, 2 for WeChat friend and 3 for QQ, matched in the
        // switch inside Share.
        UGUIEventListener.Get(_btnQQ.gameObject).onClick = (GameObject go) => { StartCoroutine(Share(3)); };
        UGUIEventListener.Get(_btnWX.gameObject).onClick = (GameObject go) => { StartCoroutine(Share(2)); };
        UGUIEventListener.Get(_btnPYQ.gameObject).onClick = (GameObject go) => { StartCoroutine(Share(1)); };
    }

    /// <summary>
    /// 初始化个人信息
    /// </summary>
    private void InitPersonInfo()
    {
        UserInfoModel info = UserInfoModel.Instance;
        //更新头像
        if (!string.IsNullOrEmpty(info.HeadUrl) && info.UserHeadSpr == null)
        {
            StartCoroutine(NetworkUtils.DownloadImage(info.HeadUrl, SetUserHead, null));
        }
        else if (info.UserHeadSpr != null)
        {
            _imgHead.sprite = info.UserHeadSpr;
        }

        //更新昵称
        _txtNick.text = StringUtils.Format("昵称：{0}", info.UserNick);

        UserLevelModel model = GameMainManager.Instance.GetCurUserLevelModel();
        _txtLevel.text = StringUtils.Format("Lv.{0}  {1}", model.Level, model.PoolName);

        // The date comes from the device's local clock, formatted as year.month.day.
        _txtDate.text = StringUtils.Format(TimeForm, System.DateTime.Now.ToString("yyyy.MM.dd"));
    }

    /// <summary>
    /// 设置用户头像
    /// </summary>
    private void SetUserHead(Sprite spr)
    {
        UserInfoModel.Instance.UserHeadSpr = spr;
        _imgHead.sprite = spr;
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="desc"></param>
    /// <param name="coin"></param>
    /// <param name="diamond"></param>
    public void SetData(string desc, ComputeStringInt coin, int diamond)
    {
        _txtCertDesc.text = StringUtils.Format(CertFormat, desc);
        _txtCoins.text = MiscUtils.GetDataUnit(coin);
        _txtDiamonds.text = diamond.ToString();
    }

    public override void Init()
    {
        base.Init();
        BindListener();

        InitPersonInfo();

        //邀请码二维码
        Sprite spr = MiscUtils.TextureToSprite(MiscUtils.EncodeString2QRCode(UserInfoModel.Instance.InviteUrl, QRCodeWidth, QRCodeHeight));
        _imgQrCode.sprite = spr;
    }

    public override void Open()
    {
        base.Open();
        // The share button is hidden while UserInfoModel.IsInCheck is set.
        _btnShare.SetActive(!UserInfoModel.IsInCheck);
    }

    private void ShareClick(GameObject go)
    {
        _objShareScene.SetActive(true);
    }

    private void ClosePointer(bool isDown)
    {
        _imgClosePress.gameObject.SetActive(isDown);
        if (!isDown)
        {
            CloseShareScene();
        }
    }

    public void CloseShareScene()
    {
        _objShareScene.SetActive(false);
    }

    private IEnumerator Share(int type)
    {
        CloseShareScene();
        // Closing the picker first and waiting half a second keeps it out of the captured frame.
        yield return WaitforUtils.WaitForSeconds(0.5f);
        ShareManager.shareComponent = "1";
        // The share button and top bar are hidden for the capture and shown again inside the
        // callback, after the image has been handed to ShareManager.
        _btnShare.SetActive(false);
        _objTop.SetActive(false);
        UIUtils.PrintScreenNextFrame((Texture2D texture2d) =>
        {
            switch (type)
            {
                case 1:
                    ShareManager.Instance.WechatShareImage(ShareManager.WechatShareScene.FriendRound, texture2d);
                    break;
                case 2:
                    ShareManager.Instance.WechatShareImage(ShareManager.WechatShareScene.Friend, texture2d);
                    break;
                case 3:
                    ShareManager.Instance.QQShareImage(texture2d);
                    break;
            }
            _objTop.SetActive(true);
            _btnShare.SetActive(true);
        });
    }
}
