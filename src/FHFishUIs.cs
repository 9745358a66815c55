/*
 * Bonus fish page: each Open requests the bonus summary and stores the announcement, earnings,
 * progress and five radar values in fields, then refreshes the main form and its own labels. The
 * intro and progress panels are toggled by their buttons. Opening the progress panel draws the
 * radar from the stored values, so it shows whatever the last reply held. Other buttons open the
 * share and mine forms, and the record form only while BonusFishListSwitch is on. Close stops the
 * scrolling announcement.
 */
using System.Collections.Generic;
using UIGF;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class FHFishUIs : BaseUIForm
{
    [SerializeField] Text _txtAnnounce;
    [SerializeField] Text _txtYesterdayFishCash;
    [SerializeField] Text _txtMyFish;
    [SerializeField] Text _txtMyTodayCash;
    [SerializeField] Text _txtMyTotalCash;
    [SerializeField] Text _txtRule;
    [SerializeField] Text _txtProgress;
    [SerializeField] GameObject _btnMore;
    [SerializeField] GameObject _btnRecord;
    [SerializeField] GameObject _btnProgress;
    [SerializeField] GameObject _pnlIntro;
    [SerializeField] GameObject _pnlProgress;
    [SerializeField] GameObject _btnCloseProgress;
    [SerializeField] GameObject _btnCloseintro;
    [SerializeField] RectTransform _traAnnounce;
    [SerializeField] Image _imgProgress;
    [SerializeField] CustomImage _imgPro;
    [SerializeField] GameObject _btnInvite;
    [SerializeField] GameObject _btnVide;
    [SerializeField] GameObject _btnMine;
    [SerializeField] Text _txtProgress2;
    [SerializeField] Image _imgProgress2;

    const string _announceStr = "恭喜<color=#0E79D8>{0}</color>于{1}获得一条永久分红鲸！";
    float _yesterdayEarn;
    float _myFishCount;
    float _todayCash;
    float _totalCash;
    string _rules;
    float _totalProgress;
    string _announceNick;
    string _announceTime;

    /// <summary>
    /// Radar values from the reply's radar object, one for each vertex of the pentagon drawn in
    /// RefreshRadar.
    /// </summary>
    float _rd1_vd;
    float _rd2_mine;
    float _rd3_fish;
    float _rd4_pupil;
    float _rd5_divide;

    public override void Init()
    {
        base.Init();
        UGUIEventListener.Get(_btnMore).onClick = MoreClick;
        UGUIEventListener.Get(_btnRecord).onClick = RecordClick;
        UGUIEventListener.Get(_btnProgress).onClick = ProgressClick;
        UGUIEventListener.Get(_btnCloseintro).onClick = (GameObject a) =>
        {
            _pnlIntro.SetActive(false);
        };
        UGUIEventListener.Get(_btnCloseProgress).onClick = (GameObject a) =>
        {
            _pnlProgress.SetActive(false);
        };
        UGUIEventListener.Get(_btnInvite).onClick = (GameObject a) =>
        {
            UIManager.Instance.OpenUiForm<ShareUIs>();
        };
        UGUIEventListener.Get(_btnVide).onClick = (GameObject a) =>
        {
            Close();
        };
        UGUIEventListener.Get(_btnMine).onClick = (GameObject a) =>
        {
            UIManager.Instance.OpenUiForm<MineUIs>();
        };
        // Evaluated once in Init; RecordClick checks the switch again at click time.
        _btnRecord.SetActive(UserInfoModel.Instance.BonusFishListSwitch);
    }

    public override void Open()
    {
        base.Open();
        Utils.NetworkUtils.SendHttpPostRequest("https://api.fishgame.example/api/bonus/index",
                                               Utils.NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId),
                                               BounsFishCallback);
    }

    private void BounsFishCallback(UnityEngine.Networking.UnityWebRequest uwr)
    {
        try
        {
            var respJson = LitJson.JsonMapper.ToObject(uwr.downloadHandler.text);
            bool respValidate = Utils.NetworkUtils.ValidateResponse(ref respJson);
            if (respValidate)
            {
                // Reads below are relative to the data object. If any read throws, the catch logs
                // it, fields assigned before the throw keep their new values, and the rest keep
                // earlier ones.
                respJson = respJson["data"];
                var top = respJson["top"];
                _announceNick = top.TryGetString("nickname");
                _announceTime = top.TryGetString("create_date");
                _yesterdayEarn = respJson.TryGetFloat("earning");
                _myFishCount = (int)respJson.TryGetFloat("myBonusCount");
                // Totals are truncated to an int and divided by 10000, so 8736700 becomes 873.67;
                // yesterday's earning is stored without scaling.
                _totalCash = (int)respJson.TryGetFloat("allEarningCount") / 10000f;
                _todayCash = (int)respJson.TryGetFloat("todayEarning") / 10000f;

                _rules = respJson.TryGetString("content");
                _totalProgress = respJson.TryGetFloat("bonusProgress");
                var radar = respJson["radar"];
                _rd1_vd = radar.TryGetFloat("video");
                _rd2_mine = radar.TryGetFloat("mining");
                _rd3_fish = radar.TryGetFloat("fish");
                _rd4_pupil = radar.TryGetFloat("pupil");
                _rd5_divide = radar.TryGetFloat("divide");

                // Yesterday's earning is also stored on UserInfoModel before the main form is
                // refreshed.
                UserInfoModel.Instance.BonusFishCash = _yesterdayEarn;
            }
        }
        catch (System.Exception ex)
        {
            LogUtils.LogError(ex.Message);
        }

        // With the test flag set, fixed count and cash values replace whatever the server sent,
        // even after a failed request.
        if (UserInfoModel.isTest)
        {
            _myFishCount = 1;
            _todayCash = 297.39f;
            _totalCash = 873.67f;
        }

        // Runs after both success and failure, so the labels show the current field values.
        UIManager.Instance.GetExistsUiForm<MainUIs>().RefreshFH();
        RefreshView();
    }

    public void RefreshRadar()
    {
        // Places five points at 72 degree steps, each scaled by its value: video straight up at
        // 90°, mining at 18°, fish at 162°, pupil at 234° and divide at 306°. Pi is rounded to
        // 3.142. Example: mining 1 gives (cos 18°, sin 18°) ≈ (0.951, 0.309).
        float pi = 3.142f;
        float mine = _rd2_mine;//矿场
        float video = _rd1_vd;//视频次数
        float fish = _rd3_fish;//鲲分红
        float pupil = _rd4_pupil;//徒弟
        float divide = _rd5_divide;  //收益1%/888

        List<Vector2> radarValues = new List<Vector2>();
        radarValues.Add(new Vector2(mine * (float)System.Math.Cos(0.1f * pi), mine * (float)System.Math.Sin(0.1f * pi)));
        radarValues.Add(new Vector2(0f, video));
        radarValues.Add(new Vector2(-fish * (float)System.Math.Cos(0.1f * pi), fish * (float)System.Math.Sin(0.1f * pi)));
        radarValues.Add(new Vector2(-pupil * (float)System.Math.Sin(0.2f * pi), -pupil * (float)System.Math.Cos(0.2f * pi)));
        radarValues.Add(new Vector2(divide * (float)System.Math.Sin(0.2f * pi), -divide * (float)System.Math.Cos(0.2f * pi)));

        _imgPro.allPoints = radarValues;
    }
    private void RefreshView()
    {
        _txtYesterdayFishCash.text = StringUtils.Format("{0} 元", _yesterdayEarn);
        _txtMyFish.text = StringUtils.Format("{0} 只", _myFishCount);
        _txtMyTodayCash.text = StringUtils.Format("{0} 元", _todayCash);
        _txtMyTotalCash.text = StringUtils.Format("{0} 元", _totalCash);
        _txtRule.text = _rules;
        // Progress is a percentage, so 45 fills 0.45 of the bar.
        _imgProgress.fillAmount = _totalProgress / 100f;
        _txtProgress.text = StringUtils.Format("已完成{0}%,由个人活跃和徒弟活跃综合计算", _totalProgress);
        _txtAnnounce.text = StringUtils.Format(_announceStr, _announceNick, _announceTime);
        _traAnnounce.gameObject.SetActive(!string.IsNullOrEmpty(_announceNick));
        // The marquee starts at twice (half canvas width + 100) to the right and moves the same
        // distance left over 14 seconds, restarting each loop. Example: width 1080 gives maxX 640,
        // so it runs from x 1280 to -1280. It is hidden when no nickname came back.
        float maxX = ApplicationController.MainCanvasWidth / 2f + 100f;
        Vector3 startPos = new Vector3(maxX * 2, 0, 0);
        _traAnnounce.localPosition = startPos;
        _traAnnounce.DOLocalMoveX(-maxX * 2f, 14f).SetLoops(-1);

        _imgProgress2.fillAmount = _totalProgress / 100f;
        _txtProgress2.text = StringUtils.Format("已完成{0}%,由个人活跃和徒弟活跃综合计算", _totalProgress);
    }
    private void MoreClick(GameObject go)
    {
        _pnlIntro.SetActive(true);
    }

    private void ProgressClick(GameObject go)
    {
        _pnlProgress.SetActive(true);
        RefreshRadar();
    }

    private void RecordClick(GameObject go)
    {
        if (UserInfoModel.Instance.BonusFishListSwitch)
        {
            UIManager.Instance.OpenUiForm<FHRecordUIs>();
        }
    }

    public override void Close()
    {
        base.Close();
        // Stops the infinitely looping announcement tween once the form is closed.
        _traAnnounce.DOKill();
    }
}
