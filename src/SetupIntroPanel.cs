/*
 * Shows the intro panel, with a close button that hides it and a share button that opens ShareUIs.
 */
using UIGF;
using UnityEngine;
using UnityEngine.Events;

public class SetupIntroPanel : MonoBehaviour
{
    [SerializeField] private GameObject _btnClose;
    [SerializeField] private GameObject _btnShare;

    public void Awake()
    {
        BindListener();
    }

    private void BindListener()
    {
        UGUIEventListener.Get(_btnClose, isPointClick: true).onClick = CloseClick;
        UGUIEventListener.Get(_btnShare, isPointClick: true).onClick = a => UIManager.Instance.OpenUiForm<ShareUIs>();
        // Share visibility is decided once here, hidden while IsInCheck is true, and not updated
        // afterward.
        _btnShare.SetActive(!UserInfoModel.IsInCheck);
    }

    #region Button

    private void CloseClick(GameObject go)
    {
        gameObject.SetActive(false);
    }
    #endregion

    public void Open()
    {
        gameObject.SetActive(true);
    }
}
