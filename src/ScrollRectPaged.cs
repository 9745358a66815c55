/*
 * Extends Unity's ScrollRect so that dragging the list past a set threshold requests another page
 * once. While a drag is under way, each scroll change reports through the drag action whether the
 * threshold is passed, and remembers the result. OnEndDrag then calls the next-page action if the
 * threshold was passed. isInRefreshing then blocks further checks and requests until the caller
 * invokes PageLoadComplete.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollRectPaged : ScrollRect
{
    /// <summary>
    /// The sign picks the test in ScrollValueChanged: negative values check overscroll past the
    /// bottom, and positive values check overscroll past the top.
    /// </summary>
    [SerializeField] private float refreshThreshold = -100f;
    private bool isRef;
    private bool isDrag;
    private bool isInRefreshing;

    private Action SendMessageGetList;
    private Action<bool> ScrollOnDragAction;

    protected override void Awake()
    {
        base.Awake();
        onValueChanged.AddListener(ScrollValueChanged);
    }

    protected override void Start()
    {
        base.Start();
    }

    public void SetActions(Action nextPageAction, Action<bool> onDragAction = null)
    {
        SendMessageGetList = nextPageAction;
        ScrollOnDragAction = onDragAction;
    }

    private void ScrollValueChanged(Vector2 vector)
    {
        if (!isDrag)
            return;
        if (isInRefreshing)
            return;
        if (refreshThreshold > 0)
        {
            // For example, with content height 2000 and normalized y 1.06, 2000 × 0.06 = 120,
            // which passes a threshold of 100.
            if (content.rect.height * (vector.y - 1) > refreshThreshold)
            {
                isRef = true;
                SetState(true);
            }
            else
            {
                isRef = false;
                SetState(false);
            }
        }
        else
        {
            // For example, with the default -100, content height 2000 and normalized y -0.06 give
            // -120, which passes the threshold.
            if (content.rect.height * vector.y < refreshThreshold)
            {
                isRef = true;
                SetState(true);
            }
            else
            {
                isRef = false;
                SetState(false);
            }
        }
    }
    
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        isDrag = true;

    }
    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        SetState(false);
        if (isRef && !isInRefreshing)
        {
            SendMessageGetNextPage();
        }
        isDrag = false;
    }

    private void SendMessageGetNextPage()
    {
        isInRefreshing = true;
        SendMessageGetList?.Invoke();
    }

    private void SetState(bool isShow)
    {
        ScrollOnDragAction?.Invoke(isShow);
    }
    
    public void PageLoadComplete()
    {
        isInRefreshing = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SendMessageGetList = null;
        ScrollOnDragAction = null;
    }
}
