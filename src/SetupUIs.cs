/*
 * Settings form with music, sound and vibration toggles, nickname editing, avatar picking from the
 * device gallery, sub-panels and logout. Init seeds the music and sound toggles from AudioManager,
 * binds the listeners, and shows the version and the stored avatar. A nickname edit runs from
 * NickClick, which shows the input, to NickEndEdit, which hides it and runs a sensitive-word
 * check. It then reaches UpdateNickName, which posts the new name. The response callback writes
 * the name to the user model and the label only when the response validates.
 */
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using Managers;
using TMPro;
using UIGF;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
#pragma warning disable
public class SetupUIs : BaseUIForm
{
    [SerializeField] private RadioButton _rdMusic;                           // 音乐开关
    [SerializeField] private Image _imgMusicTog;                             
    [SerializeField] private Text _txtMusic;

    [SerializeField] private RadioButton _rdSound;                           // 音效开关
    [SerializeField] private Image _imgSoundTog;
    [SerializeField] private Text _txtSound;

    [SerializeField] private RadioButton _rdShock;                           // 震动开关
    [SerializeField] private Image _imgShockTog;
    [SerializeField] private Image _imgHead;
    [SerializeField] private Text _txtShock;

    [SerializeField] private TMP_InputField _ifNick;
    [SerializeField] private TextMeshProUGUI _txtNick;
    [SerializeField] private GameObject _btnNick;
    [SerializeField] private GameObject _btnBind;                                // 绑定界面
    [SerializeField] private GameObject _btnIntro;                               // 玩法界面
    [SerializeField] private GameObject _btnProblem;                             // 问题反馈界面
    [SerializeField] private GameObject _btnAbout;                               // 关于界面
    [SerializeField] private GameObject _btnExit;                                // 退出登录按钮
    [SerializeField] private GameObject _btnUpHead;                              // 更新头像按钮
    [SerializeField] private GameObject _objProblem;


    [SerializeField] private Text _txtVersion;                                      // 版本号

    [Header("各种界面")]
    [SerializeField] private SetupAboutPanel _panelAbout;
    [SerializeField] private SetupBindPanel _panelBind;
    [SerializeField] private SetupIntroPanel _panelIntro;
    [SerializeField] private SetupProPanel _panelProblem;

    [SerializeField] private Color _normalColor = Color.white;
    [SerializeField] private Color _trueColor = Color.white;


    /// <summary>
    /// Set by NickClick and cleared by NickEndEdit, so repeated taps while the field is open do not
    /// reactivate it.
    /// </summary>
    private bool _isModifyNick;
    /// <summary>
    /// Holds the nickname of the most recent request until UpdateNickNameCallback writes it to the
    /// model and the label.
    /// </summary>
    private string _tmpNick;


    public override void Init()
    {
        base.Init();
        BindListener();
        _rdMusic.isTrue = AudioManager.Instance.IsMusicOn;
        _rdSound.isTrue = AudioManager.Instance.IsSoundOn;
        // Prefixes the version with "v", so a version of 1.2.0 shows as "v1.2.0".
        _txtVersion.text = StringUtils.Format("v{0}", ConstantUtils.Version);
        _imgHead.sprite = UserInfoModel.Instance.UserHeadSpr;
    }

    private void BindListener()
    {
        _rdMusic.onValueChanged += ChangeMusicClick;
        _rdSound.onValueChanged += ChangeSoundClick;
        _rdShock.onValueChanged += ChangeShockClick;

        UGUIEventListener.Get(_btnBind).onClick = BindClick;
        UGUIEventListener.Get(_btnIntro).onClick = PlayClick;
        UGUIEventListener.Get(_btnProblem).onClick = ProblemClick;
        UGUIEventListener.Get(_btnAbout).onClick = AboutClick;
        UGUIEventListener.Get(_btnExit, true).onClick = ExitClick;
        UGUIEventListener.Get(_btnNick).onClick = NickClick;
        UGUIEventListener.Get(_btnUpHead).onClick = HeadClick;
        // The problem-feedback entry is hidden whenever UserInfoModel.IsInCheck is true.
        _objProblem.SetActive(!UserInfoModel.IsInCheck);
        _ifNick.onEndEdit.AddListener(NickEndEdit);
        _txtNick.text = UserInfoModel.Instance.UserNick;
    }

    private void NickEndEdit(string name)
    {
        // Editing ends before validation, so a rejected name still closes the field, and the label
        // keeps the previous nickname.
        _ifNick.gameObject.SetActive(false);
        _isModifyNick = false;
        // The word list is reloaded on every edit end and split on '|', so each segment between
        // bars is one entry the name is checked against.
        string str= Managers.AssetManager.Instance.GetCommonTextByPath("illicittxtconfig");
        var contentCheck = new CtentCheck(new WordsLib(str.Split('|')), name);
        var result= contentCheck.FindSensitiveWords();
        // A null or empty result counts as no match and lets the name through.
        if (result!=null&&result.Count>0)
        {
            TipsManager.Instance.OpenTips("昵称非法");
            return;
        }
        UpdateNickName(name);
    }

   
    private void HeadClick(GameObject go)
    {
        // Without permission the method only requests it and returns, so the user must tap again
        // after granting it to reach the gallery.
        if (NativeGallery.CheckPermission() != NativeGallery.Permission.Granted)
        {
            NativeGallery.RequestPermission();
            return;
        }
       
        NativeGallery.GetImageFromGallery(PickImageCallBack,"");
    }

    /// <summary>
    /// 选择好图片之后
    /// </summary>
    /// <param name="head"></param>
    private void PickImageCallBack(string head)
    {
        // The callback receives a file path, and the file's bytes are decoded directly. The 2x2
        // texture is only a placeholder, because LoadImage resizes it to the decoded image.
        var bytes= System.IO.File.ReadAllBytes(head);
        var tex = new Texture2D(2, 2);
        tex.LoadImage(bytes);
        // The sprite is stored in the shared user model as well as shown here, so ShareUIs reuses
        // it instead of downloading the avatar.
        _imgHead.sprite = UserInfoModel.Instance.UserHeadSpr = Utils.MiscUtils.TextureToSprite(tex);
    }

    private void UpdateNickName(string newNick)
    {
        _tmpNick = newNick;
        Dictionary<string,string> source = new Dictionary<string, string>();
        // The form sent carries two fields, uid and nickname, built by GetParamSrc.
        source.Add("uid",UserInfoModel.Instance.UserId);
        source.Add("nickname",newNick);
        Utils.NetworkUtils.SendHttpPostRequest("https://api.game.example/api/user/nickname",
       Utils.NetworkUtils.GetParamSrc(source),
       UpdateNickNameCallback,true);
    }

    private void UpdateNickNameCallback(UnityEngine.Networking.UnityWebRequest uwr)
    {
        // Stays false on a parse exception or a failed validation, so in both cases the model and
        // label keep the old nickname.
        bool result = false;
        try
        {
            JsonData data = JsonMapper.ToObject(uwr.downloadHandler.text);
            if (Utils.NetworkUtils.ValidateResponse(ref data))
            {
                result = true;
                UserInfoModel.Instance.UserNick = _tmpNick;
                _txtNick.text = _tmpNick;
            }
        }
        catch (System.Exception ex)
        {
            LogUtils.LogError(ex.Message);
        }


        // Only success shows a tip; a failure leaves nothing but the logged message.
        if (result)
        {
            TipsManager.Instance.OpenTips("昵称修改成功");
        }
    }

    private void ChangeMusicClick(bool isTrue)
    {
        // The knob is tinted with _trueColor and slid to x = 38 when on, or tinted with
        // _normalColor and slid to x = -38 when off, over 0.2 seconds. The same pattern is used
        // for all three toggles.
        _imgMusicTog.color = isTrue ? _trueColor : _normalColor;
        _imgMusicTog.transform.DOLocalMoveX(isTrue ? 38 : -38, 0.2f);

        _txtMusic.text = isTrue ? "开" : "关";
        AudioManager.Instance.IsMusicOn = isTrue;
        // The music choice is persisted immediately on every change, not when the form closes.
        AudioManager.Instance.SaveBGMPreferences();
    }

    private void ChangeSoundClick(bool isTrue)
    {
        _imgSoundTog.color = isTrue ? _trueColor : _normalColor;
        _imgSoundTog.transform.DOLocalMoveX(isTrue ? 38 : -38, 0.2f);

        _txtSound.text = isTrue ? "开" : "关";
        AudioManager.Instance.IsSoundOn = isTrue;
        AudioManager.Instance.SaveSFXPreferences();
    }

    private void ChangeShockClick(bool isTrue)
    {
        _imgShockTog.color = isTrue ? _trueColor : _normalColor;
        _imgShockTog.transform.DOLocalMoveX(isTrue ? 38 : -38, 0.2f);

        // Vibration changes only the toggle's colour, position and label here; no setting is
        // stored.
        _txtShock.text = isTrue ? "开" : "关";
    }

    public override void Close()
    {
        base.Close();
    }

    private void BindClick(GameObject go)
    {
        _panelBind.Open();
    }

    /// <summary>
    /// 点击玩法按钮
    /// </summary>
    private void PlayClick(GameObject go)
    {
        _panelIntro.Open();
    }

    private void ProblemClick(GameObject go)
    {
        _panelProblem.Open();
    }

    private void AboutClick(GameObject go)
    {
        _panelAbout.Open();
    }

    private void NickClick(GameObject go)
    {
        if (!_isModifyNick)
        {
            _isModifyNick = true;
            _ifNick.gameObject.SetActive(true);
            _ifNick.ActivateInputField();
        }
    }

    private void ExitClick(GameObject go)
    {
        // Logout clears the user session and turns off StayLogin. It then creates the start UI
        // under the main canvas and calls LoadComplete before closing every open form, and finally
        // clears the heartbeat flag.
        UserInfoModel.Instance.ExitLogin();
        PlayDataManager.StayLogin = false;
        var prefab = Resources.Load<StartUIs>("StartUI");
        var startUI = GameObject.Instantiate(prefab, ApplicationController.Instance.MainCanvas.transform);
        startUI.LoadComplete();
        UIManager.Instance.CloseAll();
        ApplicationController.Instance.IsStartHeart = false;
    }

    /// <summary>
    /// 外部打开绑定界面
    /// </summary>
    public void OpenBind()
    {
        _panelBind.Open();
    }
}
