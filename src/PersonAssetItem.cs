/*
 * Represents one asset row. Init stores the count, type, icon URL and name, shows the count and
 * name, loads the icon asynchronously and wires two buttons. The more button hands the stored
 * values back through the callback supplied by the list, and the help button opens BxValueUI.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class PersonAssetItem : MonoBehaviour
{
    /// <summary>
    /// 问题
    /// </summary>
    [SerializeField]
    private GameObject _btnProblem;
    /// <summary>
    /// 更多按钮
    /// </summary>
    [SerializeField]
    private GameObject _btnMore;
    /// <summary>
    /// 数量
    /// </summary>
    [SerializeField]
    private Text _txtCount;
    /// <summary>
    /// 名称
    /// </summary>
    [SerializeField]
    private Text _txtname;
    /// <summary>
    /// 图标
    /// </summary>
    [SerializeField]
    private Image _imgIcon;

    /// <summary>
    /// 币种Id
    /// </summary>
    private DigitType _type;

    /// <summary>
    /// Set by Init and invoked by MoreClick with icon, name, count and type in that order; the
    /// null-conditional call makes a click before Init do nothing.
    /// </summary>
    private System.Action<string, string, string, DigitType> _openPnl;
    private string _count;
    private string _icon;
    private string _name;

    public void Init(string count, DigitType type, string iconUrl, string name,System.Action<string, string, string, DigitType> action)
    {
        _txtCount.text = count;
        _type = type;
        _count = count;
        _icon = iconUrl;
        _name = name;
        _openPnl = action;
        StartCoroutine(NetworkUtils.DownloadImage(iconUrl, SetImage));
        _txtname.text = name;

        UGUIEventListener.Get(_btnProblem, true).onClick = ProblemClick;
        UGUIEventListener.Get(_btnMore, true).onClick = MoreClick;
        // The help button is visible only for the BX type when the user is not flagged as a BX
        // user, e.g. a BX row for a flagged user hides it.
        _btnProblem.SetActive(type == DigitType.BX && !UserInfoModel.Instance.IsBxUser);
    }

    private void SetImage(UnityEngine.Sprite spr)
    {
        if (spr!=null)
        {
            _imgIcon.sprite = spr;
        }
    }

    void ProblemClick(GameObject go)
    {
        if (_type == DigitType.BX)
        {
            UIGF.UIManager.Instance.OpenUiForm<BxValueUI>();
        }
    }

    void MoreClick(GameObject go)
    {
        _openPnl?.Invoke(_icon, _name, _count, _type);
    }
}
