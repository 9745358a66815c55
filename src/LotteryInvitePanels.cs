/*
 * Popup panel that invites the player to share, shown by LotteryUIs. Awake builds a reusable scale
 * animation once, then starts the panel hidden at zero scale. OpenInvitePanel activates the object
 * and plays the animation forward. Close plays it backwards and deactivates the object in the same
 * call. Releasing the close image, or pressing invite after opening ShareUIs, ends in Close.
 */
using DG.Tweening;
using UIGF;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LotteryInvitePanels : MonoBehaviour
{
    [SerializeField] private RawImage   _imgCloseNormal;
    [SerializeField] private RawImage   _imgClosePress;

    [SerializeField] private GameObject _btnInvite;
    [SerializeField] private Transform  _panelMain;
    private                  Sequence   _openAnim;
    private void Awake()
    {
        InitAnimation();
        BindListener();
        _panelMain.localScale = Vector3.zero;
        gameObject.SetActive(false);
    }
    private void InitAnimation()
    {
        _openAnim = DOTween.Sequence();
        // The sequence is kept alive and paused, so OpenInvitePanel and Close can replay it in
        // either direction.
        _openAnim.SetAutoKill(false);
        _openAnim.Pause();
        // The panel overshoots to 1.2 in 0.3 s, then settles to 1 in 0.05 s.
        _openAnim.Append(_panelMain.DOScale(1.2f, 0.3f));
        _openAnim.Append(_panelMain.DOScale(1f, 0.05f));
    }

    private void BindListener()
    {
        // Pressing shows the pressed image. Releasing hides it and closes the panel.
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerDown = a => { ClosePointer(true); };
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerUp   = a => { ClosePointer(false); };
        UGUIEventListener.Get(_btnInvite, true).onClick                 = InviteClick;
        // The invite button is hidden while UserInfoModel.IsInCheck is true.
        _btnInvite.SetActive(!UserInfoModel.IsInCheck);
    }

    private void ClosePointer(bool isDown)
    {
        _imgClosePress.gameObject.SetActive(isDown);
        if (!isDown)
        {
            Close();
        }
    }
    private void InviteClick(GameObject go)
    {
        UIManager.Instance.OpenUiForm<ShareUIs>();
        Close();
    }

    public void Close()
    {
        _openAnim.PlayBackwards();
        gameObject.SetActive(false);
    }

    public void OpenInvitePanel()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        _openAnim.PlayForward();
    }
}
