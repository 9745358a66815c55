/*
 * Shows one row of the earnings list (title, date, amount) and opens the detail panel of the
 * existing InviteUIs form for that row's date when the detail button is clicked.
 */
using UIGF;
using UnityEngine;
using UnityEngine.UI;

public class AppCashListItems : MonoBehaviour
{
    [SerializeField] private Text _txtType;
    [SerializeField] private Text _txtDate;
    [SerializeField] private Text _txtCash;
    [SerializeField] private GameObject _btnDetail;

    string _date;

    public void Init(string title, string date, float amount)
    {
        _date = date;
        _txtType.text = title;
        _txtDate.text = date;
        _txtCash.text = StringUtils.Format("￥{0}",amount / 10000f);
        // The handler is assigned rather than added, so calling Init again on a reused row
        // replaces it and does not stack clicks.
        UGUIEventListener.Get(_btnDetail).onClick = DetailClick;
    }

    private void DetailClick(GameObject go)
    {
        var inviteUI = UIManager.Instance.GetExistsUiForm<InviteUIs>();
        if (inviteUI != null)
        {
            // The stored date has each '.' turned into '-' before it is passed on; nothing happens
            // if no InviteUIs form is open.
            inviteUI.DetailPanel.Open(_date.Replace('.','-'));
        }
    }
}
