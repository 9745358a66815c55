/*
 * Shows a popup whose content depends on a type code. A value of 0 shows the first decoration
 * object and the first text. Any other value shows the second text, and 1 also shows the second
 * object. Open tweens the first child from zero scale to full size over 0.3 seconds, and the close
 * button bound in Start only hides the popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable
public class PopPnls : MonoBehaviour
{
    [SerializeField] private Text _txtContent;
    [SerializeField] private GameObject _btnClose;
    [SerializeField] private GameObject _objBitWhale;
    [SerializeField] private GameObject _objFishCaught;

    private const string s_bitWhaleContent = "比特鲸可以定时产出<color=#FF5900>比特币+晨星股份</color>\n\n使用转盘、加速、挖矿功能可加速获得比特鲸哦";
    private const string s_fishContent = "趣味捕鱼玩法即将开放，表演真正技术的时候就要到了\n\n\n敬请期待哦！";

    private void Start()
    {
        UGUIEventListener.Get(_btnClose, true).onClick = (a) => { gameObject.SetActive(false); };
    }

    public void Open(int type)
    {
        _objBitWhale.SetActive(type == 0);
        _objFishCaught.SetActive(type == 1);
        // The scale is zeroed before the object is activated, so the child does not show at full
        // size before the grow tween starts.
        transform.GetChild(0).localScale = Vector3.zero;
        gameObject.SetActive(true);
        transform.GetChild(0).DOScale(1, 0.3f);
        _txtContent.text = type == 0 ? s_bitWhaleContent : s_fishContent;
    }

}
