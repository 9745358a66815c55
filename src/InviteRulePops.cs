/*
 * Rule popup that scales its first child up from zero over 0.3 seconds when opened with a title
 * and content; the close button only deactivates it.
 */
using DG.Tweening;
using UIGF;
using UnityEngine;
using UnityEngine.UI;

public class InviteRulePops : MonoBehaviour
{
    [SerializeField] private Text _txtTitle;
    [SerializeField] private Text _txtContent;
    [SerializeField] private GameObject _btnClose;

    private void Start()
    {
        UGUIEventListener.Get(_btnClose, true).onClick = (GameObject a) => { gameObject.SetActive(false); };
    }

    public void Open(string title, string content)
    {
        // Scale is reset to zero before activation so each opening replays the pop-in from
        // nothing.
        transform.GetChild(0).localScale = Vector3.zero;
        gameObject.SetActive(true);
        transform.GetChild(0).DOScale(1f, 0.3f);
        _txtTitle.text = title;
        _txtContent.text = content;
    }

}
