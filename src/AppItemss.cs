/*
 * Fills one row of the invite list from values parsed by the list panel. The row gets a relative
 * last-login text, the nickname with an optional masked phone, a formatted join time, a level, a
 * stage label and a status toggle, and then starts a coroutine that downloads the avatar into the
 * head image.
 */
using Utils;
using UIGF;
using UnityEngine;
using UnityEngine.UI;

public class AppItemss : MonoBehaviour
{
    [SerializeField] private Image _imgHead;
    [SerializeField] private TMPro.TextMeshProUGUI _txtNick;
    [SerializeField] private Text _txtDate;
    [SerializeField] private Text _txtLevel;
    [SerializeField] private Text _txtPhone;
    [SerializeField] private Text _txtTimeLogin;
    [SerializeField] private Text _txtStage;
    [SerializeField] private GameObject _objStatus;
    [SerializeField] private GameObject _objPhone;

    /// <summary>
    /// Index 0 is the label for "no stage"; indexes 1 to 13 show the stage number itself.
    /// </summary>
    readonly string[] stages = new string[] { "无", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12", "13" };

    public void Init(string url, string nick, long date, int level, bool isActive, string phone, string loginAt,string stage)
    {
        if (!string.IsNullOrEmpty(loginAt))
        {
            _txtTimeLogin.gameObject.SetActive(true);
            // loginAt is a Unix timestamp in seconds, and the difference from now is truncated to
            // whole minutes.
            var minutes = (int) ((DateUtils.GetCurTimeStamp() - long.Parse(loginAt)) / 60);
            string result;
            if (minutes < 60)
            {
                result = StringUtils.Format("最近登录： {0}分钟前", minutes);
            }
            else if(minutes < 60 * 24)
            {
                // Anything under 1440 minutes is shown in whole hours: 90 minutes gives 1, and
                // 3000 minutes falls to the next branch as 3000 / 60 / 24 = 2 days.
                result = StringUtils.Format("最近登录： {0}小时前", minutes / 60);
            }
            else
            {
                result = StringUtils.Format("最近登录： {0}天前", minutes / 60 / 24);
            }

            // A login timestamp of 0 or less overrides the computed text with the not-logged-in
            // label.
            if (long.Parse(loginAt) > 0)
            {
                _txtTimeLogin.text = result;
            }
            else
            {
                _txtTimeLogin.text = "未登录";
            }
        }
        else
        {
            _txtTimeLogin.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(phone))
        {
            _txtNick.text = StringUtils.Format("{0} ({1}****{2})", MiscUtils.ReduceStringToLength(nick, 10), phone.Substring(0, 3), phone.Substring(7));
        }
        else
        {
            _txtNick.text = StringUtils.Format("{0}", MiscUtils.ReduceStringToLength(nick, 10));
        }
        
        _txtDate.text = DateUtils.GetDateTimeByTimeStamp(date).ToString("yyyy-MM-dd HH:mm:ss");
        _txtLevel.text = StringUtils.Format("等级   <size=28>{0}</size>", level);
        int stageIndex = 0;
        // An unparsable or empty stage leaves stageIndex at 0, which selects the "no stage" label.
        int.TryParse(stage,out stageIndex);
        _txtStage.text = StringUtils.Format("当前收益阶段   {0}阶段", stages[stageIndex]);
        // The status marker shows only for inactive rows, and the phone marker is toggled only for
        // active rows, where it is visible when no phone is known.
        _objStatus.SetActive(!isActive);
        if (isActive)
        {
            _objPhone.SetActive(string.IsNullOrEmpty(phone));
        }
        
        StartCoroutine(NetworkUtils.DownloadImage(url, SetHeadImg, null));


    }

    private void SetHeadImg(Sprite spr)
    {
        if (spr != null)
        {
            _imgHead.sprite = spr;
        }
    }
}
