/*
 * Adds per-object callbacks on top of EventTrigger: each pointer or submit event first runs the
 * trigger's own entries, then the matching UnityAction with this GameObject. While IsInteractable
 * is false, every handler returns early, so neither the entries nor the callbacks run. The
 * optional press effect snaps the scale to ScaleA on down and eases it back to one over 0.1 s on
 * up. The static Get methods fetch the component or add it, so callers can chain assignments.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UGUIEventListener : EventTrigger
{
    public bool IsInteractable = true;
    public UnityAction<GameObject> onClick;
    public UnityAction<GameObject> onPointerDown;
    public UnityAction<GameObject> onPointerUp;
    public UnityAction<GameObject> onSubmit;
    public UnityAction<GameObject> onEnter;
    public UnityAction<GameObject> onExit;
    public bool IsClickAnimate;
    public Vector2 ScaleA = new Vector2(1.1f, 1.1f);
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!IsInteractable)
            return;
        base.OnPointerClick(eventData);
        onClick?.Invoke(gameObject);
        // The button sound plays only when a click callback is set, and only after that callback
        // has run.
        if (onClick != null)
        {
            AudioManager.Instance.PlayOneShot("btn");
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (!IsInteractable)
            return;
        base.OnPointerDown(eventData);
        onPointerDown?.Invoke(gameObject);
        if (IsClickAnimate)
        {
            // A duration of zero applies the press scale at once.
            transform.DOScale(new Vector3(ScaleA.x, ScaleA.y, 1), 0);
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (!IsInteractable)
            return;
        base.OnPointerUp(eventData);
        onPointerUp?.Invoke(gameObject);
        if (IsClickAnimate)
        {
            transform.DOScale(Vector3.one, 0.1f);
        }
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        if (!IsInteractable)
            return;
        base.OnSubmit(eventData);
        onSubmit?.Invoke(gameObject);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (!IsInteractable)
            return;
        base.OnPointerEnter(eventData);
        onEnter?.Invoke(gameObject);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (!IsInteractable)
            return;
        base.OnPointerExit(eventData);
        onExit?.Invoke(gameObject);
    }

    public static void SetInteract(GameObject go, bool isInteract)
    {
        // Unlike Get, this does not add the component if it is missing.
        go.GetComponent<UGUIEventListener>().IsInteractable = isInteract;
    }

    public static UGUIEventListener Get(GameObject go)
    {
        UGUIEventListener listener = go.GetComponent<UGUIEventListener>();

        if (!listener)
            return go.AddComponent<UGUIEventListener>();

        return listener;
    }
    public static UGUIEventListener Get(GameObject go,bool isPointClick)
    {
        UGUIEventListener listener = go.GetComponent<UGUIEventListener>();

        if (!listener)
        {
            listener = go.AddComponent<UGUIEventListener>();
        }

        // Only turns the effect on; passing false leaves any earlier setting as it is.
        if (isPointClick)
        {
            listener.IsClickAnimate = isPointClick;
        }
            
        return listener;
    }
}
