/*
 * One selectable withdrawal option built from a CashModel. RefreshView redraws it from the model
 * and the selected flag: it sets a description chosen by priority, the price, the colours and the
 * layout. Items marked as limited are hidden entirely.
 */
using UnityEngine;
using UnityEngine.UI;

public class CashItem : MonoBehaviour
{
    public GameObject BtnMain;
    [SerializeField] Color _colorSpec = Color.black;
    [SerializeField] Color _colorNormal = Color.black;

    [SerializeField] GameObject _objSelect;
    [SerializeField] GameObject _objLimit;

    [SerializeField] Text _txtPrice;
    [SerializeField] Text _txtDesc;

    const string _formatGift = "到账{0},赠送{1}元";
    const string _formatNewcomer = "新人专享";
    const string _formatDays = "需要连续登录{0}天";
    const string _formatCash = "￥{0}";

    CashModel _model;

    bool _isSelect = false;


    public int CondDays { get { return _model.Days; } }
    public string Commission { get { return _model.Commission; } }
    public int Id { get { return _model.Id; } }
    public float Cash { get { return _model.Cash; } }
    public float Gift { get { return _model.Gift; } }
    /// <summary>
    /// Cash minus Gift, the same value shown as the price; for example, Cash 10 and Gift 2 give 8.
    /// </summary>
    public float ServerCash { get { return _model.Cash - _model.Gift; } }
    public int Diamond { get { return _model.Diamond; } }
    public bool Limit { get { return _model.isCashLimit; } }

    public void Init(CashModel model)
    {
        _model = model;
        RefreshView();
    }

    public void SetLimit(bool islimit)
    {
        // Writes through to the shared CashModel, so the limit is kept on the model and not just
        // on this view.
        _model.isCashLimit = islimit;
        RefreshView();
    }

    void RefreshView()
    {
        _objSelect.SetActive(_isSelect);
        _objLimit.SetActive(_model.isCashLimit);
        // A limited item deactivates its own GameObject, so it disappears even though _objLimit is
        // switched on.
        this.gameObject.SetActive(!_model.isCashLimit);

        _txtPrice.color = _isSelect ? Color.white : Color.black;
        // Description priority is gift, then newcomer, then required login days; for example, Gift
        // 2 and Cash 10 show "到账10,赠送2元" even if Days is also set.
        if (_model.Gift > 0)
        {
            _txtDesc.text = StringUtils.Format(_formatGift, _model.Cash, _model.Gift);
            _txtDesc.color = _colorNormal;
        }
        else if (_model.NewComer > 0)
        {
            _txtDesc.text = _formatNewcomer;
            _txtDesc.color = _colorSpec;
        }
        else if (_model.Days > 0)
        {
            _txtDesc.text = StringUtils.Format(_formatDays, _model.Days);
            _txtDesc.color = _colorNormal;
        }

        // With no description the price moves down to y = -72.5; otherwise it sits at -50, above
        // the shown description.
        if (_model.Gift <= 0 && _model.NewComer <= 0 && _model.Days <= 0)
        {
            _txtDesc.gameObject.SetActive(false);
            Vector3 pos = _txtPrice.rectTransform.anchoredPosition;
            pos.y = -72.5f;
            _txtPrice.rectTransform.anchoredPosition = pos;
        }
        else
        {
            Vector3 pos = _txtPrice.rectTransform.anchoredPosition;
            pos.y = -50;
            _txtPrice.rectTransform.anchoredPosition = pos;
            _txtDesc.gameObject.SetActive(true);
        }
        // Selection overrides whichever description colour was chosen above.
        if(_isSelect)
        {
            _txtDesc.color = Color.white;
        }

        _txtPrice.text = StringUtils.Format(_formatCash, _model.Cash - _model.Gift);
    }

    public void MainClick()
    {
        _isSelect = true;
        RefreshView();
    }

    public void Deselect()
    {
        _isSelect = false;
        RefreshView();
    }

}
