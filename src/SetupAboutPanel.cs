/*
 * Shows the about panel: fills a contact text from UserInfoModel.KFQQ on Awake and opens
 * ContractUIs in privacy or contract mode from two buttons.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SetupAboutPanel : MonoBehaviour
{
    [SerializeField] private GameObject _btnClose;
    [SerializeField] private GameObject _btnPrivacy;
    [SerializeField] private GameObject _btnTk;
    [SerializeField] private Text _txtQQ;

    /// <summary>
    /// Awake runs once, when the object first becomes active, so later KFQQ changes do not reach
    /// the text.
    /// </summary>
    public void Awake()
    {
        BindListener();
        _txtQQ.text = UserInfoModel.Instance.KFQQ;
    }

    private void BindListener()
    {
        UGUIEventListener.Get(_btnClose, isPointClick: true).onClick = CloseClick;
        // Unlike the close button, these two listeners use the default click mode.
        UGUIEventListener.Get(_btnPrivacy).onClick = PrivacyClick;
        UGUIEventListener.Get(_btnTk).onClick = TkClick;
    }

    #region Button

    private void CloseClick(GameObject go)
    {
        gameObject.SetActive(false);
    }
    
    private void PrivacyClick(GameObject go)
    {
        UIGF.UIManager.Instance.OpenUiForm<ContractUIs>().SetProperties(ContractUIs.ShowPrivacy);
    }
    
    private void TkClick(GameObject go)
    {
        UIGF.UIManager.Instance.OpenUiForm<ContractUIs>().SetProperties(ContractUIs.ShowContract);
    }

    #endregion

    public void Open()
    {
        gameObject.SetActive(true);
    }
}
