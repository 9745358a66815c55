/*
 * Sub-panel that Open shows and its close button hides; the close listener is bound once, in
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable
public class SetupProPanel : MonoBehaviour
{
    [SerializeField] private GameObject _btnClose;

    public void Awake()
    {
        BindListener();
    }

    private void BindListener()
    {
        UGUIEventListener.Get(_btnClose, true).onClick = CloseClick;
    }

    private void CloseClick(GameObject go)
    {
        gameObject.SetActive(false);
    }

    public void Open()
    {
        gameObject.SetActive(true);
    }

}
