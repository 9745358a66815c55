/*
 * Fills one row of the earnings detail list with a nickname line, a masked phone number and a cash
 * amount, then downloads the avatar in a coroutine; SetHead applies the image when it arrives and
 * keeps the current image if the download yields null.
 */
using UIGF;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class AppCashDetailItem : MonoBehaviour
{
    [SerializeField] private TMPro.TextMeshProUGUI _txtNick;
    [SerializeField] private Text _txtPhone;
    [SerializeField] private Text _txtCash;
    [SerializeField] private Image _imgHead;



    private const string _formatNick = "{0} <size=20><color=#656265>(Lv.{1} {2})</color></size>";

    public void Init(string nickname, string avatar, string phone, float amount, int mlevel,int fishLevel)
    {
        // An mlevel of 1 picks the first relation label and any other value picks the second;
        // fishLevel goes into the "Lv." slot of the smaller grey suffix.
        _txtNick.text = StringUtils.Format(_formatNick,MiscUtils.ReduceStringToLength(nickname, 10), fishLevel, mlevel == 1 ? "徒弟" : "徒孙");
        // A non-empty phone keeps its first three characters and everything from index 7, so
        // "12345678901" shows as "123****8901"; it needs at least 7 characters for the second
        // Substring.
        _txtPhone.text = string.IsNullOrEmpty(phone) ? "" : StringUtils.Format("{0}****{1}", phone.Substring(0, 3), phone.Substring(7));
        // The raw amount is divided by 10000 for display, so 25000 shows as ￥2.5.
        _txtCash.text = StringUtils.Format("￥{0}", amount / 10000f);
        StartCoroutine(Utils.NetworkUtils.DownloadImage(avatar, SetHead, null));
    }

    private void SetHead(Sprite spr)
    {
        if (spr != null)
        {
            _imgHead.sprite = spr;
        }
    }
}
