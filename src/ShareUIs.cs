/*
 * Share form showing a carousel of share images, the user's name and avatar, and a QR code of the
 * invite URL, plus a pop-up scene of share targets. Init caches the main camera and the
 * local-to-world matrix of the share image's parent. It also binds the buttons, builds the QR
 * sprite and prepares a paused, reusable open animation. Images are read from a cache file named
 * after the MD5 of their URL, or else downloaded. Choosing a target shrinks the scene, hides the
 * top bar and arrows, captures the screen area under the share image, sends the capture to the
 * chosen channel, and restores the hidden objects.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UIGF;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils;
#pragma warning disable
public class ShareUIs : BaseUIForm
{
    [SerializeField] private Image _imgShare;
    [SerializeField] private RawImage _imgS;
    [SerializeField] private Image _imgQRCode;
    [SerializeField] private GameObject _btnClose;
    [SerializeField] private GameObject _btnShare;
    [SerializeField] private GameObject _objShareScene;
    [SerializeField] private GameObject _objTop;
    [SerializeField] private GameObject _btnLeft;
    [SerializeField] private GameObject _btnRight;
    [SerializeField] private GameObject _btnQQ;
    [SerializeField] private GameObject _btnWX;
    [SerializeField] private GameObject _btnPYQ;
    [SerializeField] private Text _txtContent;
    [SerializeField] private Text _txtName;
    [SerializeField] private Image _imgHead;
    [SerializeField] private RawImage _imgCloseNormal;
    [SerializeField] private RawImage _imgClosePress;
    /// <summary>
    /// Pixel size of the QR texture, 200x200 by default; it is read only in Init, so changes made
    /// after Init have no effect.
    /// </summary>
    public int QRCodeWidth = 200;
    public int QRCodeHeight = 200;
    /// <summary>
    /// Built once with auto-kill off so it can play forward and backward repeatedly; it is killed
    /// in OnDestroy.
    /// </summary>
    private Sequence _openAnim;
    /// <summary>
    /// Captured once in Init, so CalcuAdViewRect uses the parent's transform as it was at that
    /// moment.
    /// </summary>
    private Matrix4x4 _matrix;
    private Camera _mainCamera;
    /// <summary>
    /// Index into LstShareImage, kept between 0 and _len - 1 by ChangeShareImage; _len is the list
    /// count read in Init.
    /// </summary>
    private int _curId;
    private int _len;
    /// <summary>
    /// 是否是跳转到应用红包界面关闭
    /// </summary>
    public bool IsJumpRedUI;

    public override void Init()
    {
        base.Init();
        _mainCamera = Camera.main;
        _matrix = _imgShare.transform.parent.localToWorldMatrix;
        UGUIEventListener.Get(_btnClose, true).onClick = a => Close();
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerDown = a => ClosePointer(true);
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerUp = a => ClosePointer(false);
        UGUIEventListener.Get(_btnShare.gameObject, true).onClick = ShareClick;
        UGUIEventListener.Get(_btnQQ.gameObject, true).onClick = a => StartCoroutine(Share(3));
        UGUIEventListener.Get(_btnWX.gameObject, true).onClick = a => StartCoroutine(Share(2));
        UGUIEventListener.Get(_btnPYQ.gameObject, true).onClick = a => StartCoroutine(Share(1));
        UGUIEventListener.Get(_btnLeft.gameObject, true).onClick = a => ChangeShareImage(-1);
        UGUIEventListener.Get(_btnRight.gameObject, true).onClick = a => ChangeShareImage(1);
        // The QR code encodes InviteUrl as it is at Init time.
        Sprite qrCode2d = MiscUtils.TextureToSprite(MiscUtils.EncodeString2QRCode(UserInfoModel.Instance.InviteUrl, QRCodeWidth, QRCodeHeight));
        _imgQRCode.sprite = qrCode2d;
        InitAnimation();
        // The scene starts at zero scale, so the open animation grows it from nothing.
        _objShareScene.transform.localScale = Vector3.zero;
        _len = UserInfoModel.Instance.LstShareImage.Count;
        var wxNick= UserInfoModel.Instance.WXNick;
        // WXNick is preferred; UserNick is used when WXNick is null or empty.
        _txtName.text = StringUtils.Format("Hi，我是{0}", !string.IsNullOrEmpty(wxNick)? wxNick: UserInfoModel.Instance.UserNick);
        if (UserInfoModel.Instance.UserHeadSpr == null)
        {
            // The avatar is downloaded only when no sprite is cached, and SetHeadImage stores the
            // result back in the model so later opens skip the download.
            StartCoroutine(NetworkUtils.DownloadImage(UserInfoModel.Instance.HeadUrl, SetHeadImage, null));
        }
        else
        {
            _imgHead.sprite = UserInfoModel.Instance.UserHeadSpr;
        }
    }

    private void ChangeShareImage(int step)
    {
        _curId += step;
        // Wraps at both ends for steps of ±1. With _len = 3, index 0 and step -1 gives -1, which
        // becomes 2; index 2 and step +1 gives 3, which becomes 0.
        if (_curId < 0)
        {
            _curId = _len - 1;
        }

        if (_curId == _len)
        {
            _curId = 0;
        }
        RefreshImage();
    }

    private void RefreshImage()
    {
        string url = UserInfoModel.Instance.LstShareImage[_curId];
        string md5 = FileUtils.GetMd5Hash(url);
        // Cache file name is the MD5 of the URL plus ".png"; the same name is passed to
        // DownloadImage.
        string filePath = ConstantUtils.TemproryCacheTexturePath + md5 + ".png";
        string fileName = md5 + ".png";
        if (System.IO.File.Exists(filePath))
        {
            Texture2D texture2D = Utils.FileUtils.ReadLocalImage(filePath);
            // If the cached file cannot be read into a texture, control falls through to the
            // download.
            if (texture2D!=null)
            {
                SetShareImage(MiscUtils.TextureToSprite(texture2D));
                return;
            }
        }
        StartCoroutine(NetworkUtils.DownloadImage(url, SetShareImage,fileName));
    }

    private void InitAnimation()
    {
        _openAnim = DOTween.Sequence();
        _openAnim.SetAutoKill(false);
        _openAnim.Pause();
        // Scales from 0 to 1.2 over 0.3 seconds, then settles to 1 over 0.1 seconds, for 0.4
        // seconds in all; playing backwards shrinks the scene back to zero.
        _openAnim.Append(_objShareScene.transform.DOScale(1.2f, 0.3f));
        _openAnim.Append(_objShareScene.transform.DOScale(1, 0.1f));
    }

    public void CloseShareScene()
    {
        // Reversing the animation only shrinks the scene; _objShareScene stays active at zero
        // scale.
        _openAnim.PlayBackwards();
    }
    private void ClosePointer(bool isDown)
    {
        // The pressed image shows while the pointer is down, and releasing it closes the share
        // scene.
        _imgClosePress.gameObject.SetActive(isDown);
        if (!isDown)
        {
            CloseShareScene();
        }
    }

    public override void Open()
    {
        base.Open();
        _txtContent.text = UserInfoModel.Instance.ShareTips;
        // Same cache-or-download lookup as RefreshImage, always for the first entry in the list.
        string url = UserInfoModel.Instance.LstShareImage[0];
        string md5 = FileUtils.GetMd5Hash(url);
        string filePath = ConstantUtils.TemproryCacheTexturePath + md5 + ".png";
        string fileName = md5 + ".png";
        if (System.IO.File.Exists(filePath))
        {
            Texture2D texture2D = Utils.FileUtils.ReadLocalImage(filePath);
            if (texture2D != null)
            {
                SetShareImage(MiscUtils.TextureToSprite(texture2D));
                return;
            }
        }
        StartCoroutine(NetworkUtils.DownloadImage(url, SetShareImage, fileName));
    }

    private void SetHeadImage(Sprite spr)
    {
        if (spr != null)
        {
            _imgHead.sprite = spr;
            UserInfoModel.Instance.UserHeadSpr = spr;
        }
    }

    private void ShareClick(GameObject go)
    {
        _objShareScene.SetActive(true);
        _openAnim.PlayForward();
    }

    private void SetShareTexture(Texture2D texture)
    {
        if (texture != null)
        {
            _imgS.texture = texture;
        }
    }

    private void SetShareImage(Sprite spr)
    {
        if (spr != null)
        {
            _imgShare.sprite = spr;
        }
    }

    private IEnumerator Share(int type)
    {
        // The 0.5-second wait outlasts the 0.4-second reverse animation, so the target scene has
        // fully shrunk before the screen is captured.
        CloseShareScene();
        yield return WaitforUtils.WaitForSeconds(0.5f);
        ShareManager.shareComponent = "1";
        // The top bar and arrows are hidden for the capture and shown again inside the callback
        // once the image has been handed off.
        _objTop.SetActive(false);
        _btnLeft.SetActive(false);
        _btnRight.SetActive(false);
        UIUtils.PrintScreenNextFrame((texture2d) =>
        {
            // The codes match the buttons bound in Init: 1 is the WeChat FriendRound scene, 2 the
            // WeChat Friend scene, and 3 QQ. Any other value shares nothing but still restores the
            // hidden objects.
            switch (type)
            {
                case 1:
                    ShareManager.Instance.WechatShareImage(ShareManager.WechatShareScene.FriendRound, texture2d);
                    ThirdPartySdkManager.Instance.UmengCollect(Anlytics.share_wechat);
                    break;
                case 2:
                    ThirdPartySdkManager.Instance.UmengCollect(Anlytics.share_wechat);
                    ShareManager.Instance.WechatShareImage(ShareManager.WechatShareScene.Friend, texture2d);
                    break;
                case 3:
                    ShareManager.Instance.QQShareImage(texture2d);
                    break;
            }
            _objTop.SetActive(true);
            _btnLeft.SetActive(true);
            _btnRight.SetActive(true);
        }, CalcuAdViewRect(_imgShare.rectTransform));
    }

    private void OnDestroy()
    {
        // Because auto-kill is off, the sequence must be killed explicitly; false kills it without
        // first completing it.
        _openAnim.Kill(false);
    }

    public UnityEngine.Rect CalcuAdViewRect(RectTransform rectTransform)
    {
        // Treats localPosition as the rect's centre in the parent's space. For a rect at (0,0)
        // sized 400x600, the corners are (-200,-300) and (200,300). Both corners go to world space
        // through _matrix and then to screen pixels through the main camera.
        Vector2 leftBottom = new Vector2(rectTransform.localPosition.x - rectTransform.rect.width / 2, rectTransform.localPosition.y - rectTransform.rect.height * 0.5f);
        Vector2 rightUp = new Vector2(rectTransform.localPosition.x + rectTransform.rect.width / 2, rectTransform.localPosition.y + rectTransform.rect.height / 2);
        leftBottom = _mainCamera.WorldToScreenPoint(_matrix.MultiplyPoint(leftBottom));
        rightUp = _mainCamera.WorldToScreenPoint(_matrix.MultiplyPoint(rightUp));
        // Only the x values are truncated to int; y and the height stay fractional.
        return new Rect((int)leftBottom.x, leftBottom.y, (int)rightUp.x - leftBottom.x, rightUp.y - leftBottom.y);
    }

    public override void Close()
    {
        base.Close();
        // 活动界面对象
        UIManager.Instance.CloseUiForm<ActivityUI>();
        // One-shot flag: when it is set, closing also closes RedEnvelopUIs, and the flag is reset
        // for the next open.
        if (IsJumpRedUI)
        {
            IsJumpRedUI = false;
            UIManager.Instance.CloseUiForm<RedEnvelopUIs>();
        }
    }

}
