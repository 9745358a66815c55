/*
 * Shows a popup with a title and body text, scaling its first child up from zero over 0.3 seconds
 * each time it opens. Either close button hides it. Only the first close button runs the callback
 * passed to Open.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

public class JingyuIntro : MonoBehaviour
{
    [SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private Text _txtContent;
    [SerializeField]
    private GameObject _btnClose;
    [SerializeField]
    private GameObject _btnClose2;
    private Action _closeAction;

    private void Start()
    {
        UGUIEventListener.Get(_btnClose).onClick = (go) =>
        {
            this.gameObject.SetActive(false);
            _closeAction?.Invoke();
        };
        if (_btnClose2 != null)
        {
            UGUIEventListener.Get(_btnClose2).onClick = (go) =>
            {
                this.gameObject.SetActive(false);
            };
        }
    }

    public void Open(string title, string content, Action closeAction = null)
    {
        // Content is written only together with a non-empty title. With an empty title, both texts
        // keep what they showed before.
        if (!string.IsNullOrEmpty(title))
        {
            _txtTitle.text = title;
            _txtContent.text = content;
        }

        this.transform.GetChild(0).localScale = Vector3.zero;
        this.gameObject.SetActive(true);
        this.transform.GetChild(0).DOScale(1, 0.3f);

        _closeAction = closeAction;
    }
}
