/*
 * Forwards clicks, presses, hover, drags and long presses on this object to delegate fields.
 * Click, down and up callbacks run only when the object has no Selectable or its Selectable is
 * interactable; hover and drag callbacks always run. Down records the real time and marks the
 * pointer as held. Update fires onLongPress once the hold passes 0.8 s, and up or exit clears the
 * hold. An index set at creation goes to the WithIndex callbacks, so one handler can serve a list
 * of objects.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UGUIEventListenerWithDrag : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerEnterHandler,
 IPointerExitHandler, IPointerUpHandler,

 IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public string mAudioType;
    public delegate void VoidDelegate(GameObject go);

    public delegate void VoidDelegateDrag(GameObject go, PointerEventData eventData);//增加一个带参数eventData的事件
    public delegate void VoidDelegateDragWithIndex(GameObject go, PointerEventData eventData,int i);//增加一个带参数eventData的事件
    public VoidDelegate onClick;

    public VoidDelegateDrag onDown;
    public VoidDelegateDragWithIndex onDownWithIndex;
    public VoidDelegateDragWithIndex onUpWithIndex;
    public VoidDelegate onEnter;
    public VoidDelegate onExit;
    public VoidDelegateDrag onUp;
    public VoidDelegateDrag onDragStart;
    public VoidDelegateDrag onDrag;
    public VoidDelegateDrag onDragEnd;
    public VoidDelegate onLongPress;

    /// <summary>
    /// Passed to onDownWithIndex and onUpWithIndex.
    /// </summary>
    private int _curIndex = 0;
    private bool isDown = false;

    private float time = 0;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            if (!GetComponent<Selectable>() || GetComponent<Selectable>().interactable)
            {
                onClick(gameObject);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!GetComponent<Selectable>() || GetComponent<Selectable>().interactable)
        {
            onDown?.Invoke(gameObject, eventData);
            onDownWithIndex?.Invoke(gameObject, eventData,_curIndex);
        }

        // Recorded even when the Selectable is not interactable, so a long press still fires on a
        // disabled control.
        time = Time.realtimeSinceStartup;
        isDown = true;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        onEnter?.Invoke(gameObject);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        onExit?.Invoke(gameObject);
        // Leaving the object cancels a pending long press.
        isDown = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!GetComponent<Selectable>() || GetComponent<Selectable>().interactable)
        {
            onUp?.Invoke(gameObject, eventData);
            onUpWithIndex?.Invoke(gameObject, eventData,_curIndex);
        }

        time = Time.realtimeSinceStartup;
        isDown = false;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        onDragStart?.Invoke(gameObject, eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        onDrag?.Invoke(gameObject, eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        onDragEnd?.Invoke(gameObject, eventData);
    }

    public static UGUIEventListenerWithDrag Get(GameObject go)
    {
        UGUIEventListenerWithDrag listener = go.GetComponent<UGUIEventListenerWithDrag>();

        if (!listener)
            return go.AddComponent<UGUIEventListenerWithDrag>();

        return listener;
    }
    
    public static UGUIEventListenerWithDrag Get(GameObject go,int index)
    {
        UGUIEventListenerWithDrag listener = go.GetComponent<UGUIEventListenerWithDrag>();

        // Only a newly added listener takes the index; an existing one is returned with its index
        // unchanged.
        if (listener == null)
        {
            listener = go.AddComponent<UGUIEventListenerWithDrag>();
            listener._curIndex = index;
        }

        if (!listener)
            return go.AddComponent<UGUIEventListenerWithDrag>();

        return listener;
    }

    private void Update()
    {
        // realtimeSinceStartup ignores timeScale, so a hold is still timed while the game is
        // paused. Clearing isDown makes this fire once per press: a press at 1.0 s fires on the
        // first frame after 1.8 s.
        if (onLongPress != null && isDown && Time.realtimeSinceStartup - time > 0.8f)
        {
            onLongPress(gameObject);
            isDown = false;
        }
    }
}
