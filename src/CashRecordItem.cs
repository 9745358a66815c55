/*
 * Shows one withdrawal record row. Init stores a RecordModel and at once fills the amount,
 * destination, status and date texts, with the colouring picked by the status code.
 */
using UnityEngine;
using UnityEngine.UI;


public class CashRecordItem : MonoBehaviour
{
    [SerializeField]
    private Text _txtCash;

    [SerializeField]
    private Text _txtAccount;

    [SerializeField]
    private Text _txtStatus;

    [SerializeField]
    private Text _txtDate;


    /// <summary>
    /// These codes are compared with RecordModel.Status from the server. Any other value leaves the
    /// account and status texts as the prefab set them, while the amount and date are still filled.
    /// </summary>
    public const int StatusReview = 1;      // 审核中
    public const int StatusComplete = 2;    // 提现成功
    public const int StatusRefuse = 3;      // 拒绝提现


    private RecordModel _model;

    public void Init(RecordModel model)
    {
        _model = model;
        RefreshView();
    }

    private void RefreshView()
    {
        // The amount is always shown with a plus sign, so Cash 1.5 is shown as "+ 1.5 元".
        _txtCash.text = StringUtils.Format("+ {0} 元", _model.Cash);
        if (_model.Status == StatusReview)
        {
            _txtAccount.text = StringUtils.Format("提现至微信");
            _txtStatus.text = "(审核中)";
            _txtStatus.color = Color.black;
        }
        else if (_model.Status == StatusComplete)
        {
            _txtAccount.text = StringUtils.Format("提现至微信");
            _txtStatus.text = "(提现成功)";
            _txtCash.color = Color.green;
        }
        else if (_model.Status == StatusRefuse)
        {
            _txtAccount.text = StringUtils.Format("提现至微信");
            if (string.IsNullOrEmpty(_model.Remark))
            {
                _txtStatus.text = "(已拒绝)";
            }
            else
            {
                // A refusal remark, when present, goes inside the brackets after the refused
                // label; with no remark only the label is shown.
                _txtStatus.text = StringUtils.Format("(已拒绝，{0})", _model.Remark);
            }
            _txtCash.color = Color.red;
        }

        _txtDate.text = _model.Date;
    }
}

/// <summary>
/// Plain data holder that CashRecordPanel fills from one element of the server's record array.
/// Account and Channel are stored but CashRecordItem does not display them.
/// </summary>
public class RecordModel
{
    public float Cash;

    public string Account;

    public string Channel;

    public int Status;

    public string Date;

    public string Remark;
}
