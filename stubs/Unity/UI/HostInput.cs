// The host's finger (stands in for the touch input module): taps, drags and typing on objects the host names,
// dispatched as Unity's EventSystem does (enter/exit along the parents, down/up/click/drop to the first handler
// up the parents, drags to the drag handler found at the press). Screen point = world point.
using TMPro;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class HostInput
    {
        private const float DragThreshold = 10;
        private const int DragSteps = 5;

        // A tap: enter, down, up, click (as the handlers allow), then exit. False when the object can't be hit.
        public static bool Click(GameObject go)
        {
            if (!Reachable(go))
                return false;
            var e = Press(go);
            Release(e, go);
            return true;
        }

        // Press on `from`, move to `to` (begin drag past the threshold, drag in steps), release over `to`.
        public static bool Drag(GameObject from, GameObject to)
        {
            if (!Reachable(from) || to == null)
                return false;
            var e = Press(from);
            Vector2 start = e.position, end = to.transform.position, way = end - start;
            // As a finger: the drag begins just past the threshold, then moves on in steps.
            if (way.magnitude > DragThreshold)
            {
                start += way * (DragThreshold / way.magnitude);
                Move(e, start, from);
            }
            for (var i = 1; i <= DragSteps; i++)
                Move(e, start + (end - start) * ((float)i / DragSteps), i == DragSteps ? to : from);
            Release(e, to);
            return true;
        }

        // Types into the InputField or TMP_InputField on the object, then ends the edit.
        public static bool Type(GameObject go, string text)
        {
            if (!Reachable(go))
                return false;
            var tmp = go.GetComponent<TMP_InputField>();
            if (tmp != null && tmp.IsActive() && tmp.IsInteractable())
            {
                tmp.text = text;
                tmp.onEndEdit.Invoke(tmp.text);
                return true;
            }
            var field = go.GetComponent<InputField>();
            if (field != null && field.IsActive() && field.IsInteractable())
            {
                field.text = text;
                return true;
            }
            return false;
        }

        // Whether a tap on the object would reach a live click, down or up handler (itself or up its parents).
        public static bool IsTappable(GameObject go)
        {
            return Reachable(go) && (Live<IPointerClickHandler>(go) || Live<IPointerDownHandler>(go) || Live<IPointerUpHandler>(go));
        }

        private static bool Live<T>(GameObject go) where T : IEventSystemHandler
        {
            var h = ExecuteEvents.GetEventHandler<T>(go);
            return h != null && ExecuteEvents.Handlers<T>(h).Exists(c => !(c is Selectable s) || s.IsInteractable());
        }

        // Active, and no enabled CanvasGroup on it or above it lets rays through.
        private static bool Reachable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
                return false;
            for (var t = go.transform; t != null; t = t.parent)
            {
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.blocksRaycasts)
                        return false;
                }
            }
            return true;
        }

        // Whether a ray at the point lands on the object: inside its rect and its masks', not blocked by a group.
        internal static bool Hits(Transform t, Vector2 point)
        {
            if (!RectTransformUtility.RectangleContainsScreenPoint((RectTransform)t, point, null) || !Reachable(t.gameObject))
                return false;
            for (; t != null; t = t.parent)
            {
                foreach (var m in t.GetComponents<Mask>())
                {
                    if (!m.IsRaycastLocationValid(point, null))
                        return false;
                }
            }
            return true;
        }

        private static PointerEventData Press(GameObject go)
        {
            Vector2 p = go.transform.position;
            var e = new PointerEventData(EventSystem.current) { position = p, pressPosition = p, delta = Vector2.zero };
            e.pointerCurrentRaycast = new RaycastResult { gameObject = go };
            Hover(e, go);
            var pressed = ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerDownHandler);
            e.pointerPress = pressed != null ? pressed : ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            e.eligibleForClick = true;
            e.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            return e;
        }

        private static void Move(PointerEventData e, Vector2 p, GameObject over)
        {
            e.delta = p - e.position;
            e.position = p;
            e.pointerCurrentRaycast = new RaycastResult { gameObject = over };
            Hover(e, over);
            if (e.pointerDrag == null || e.delta == Vector2.zero)
                return;
            if (!e.dragging && (p - e.pressPosition).magnitude >= DragThreshold)
            {
                ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.beginDragHandler);
                e.dragging = true;
            }
            if (!e.dragging)
                return;
            // A drag cancels the press of an object that isn't the one dragged: it gets its up, and no click.
            if (e.pointerPress != e.pointerDrag)
            {
                ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerUpHandler);
                e.eligibleForClick = false;
                e.pointerPress = null;
            }
            ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.dragHandler);
        }

        private static void Release(PointerEventData e, GameObject over)
        {
            ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (e.pointerPress != null && e.pointerPress == clickHandler && e.eligibleForClick)
                ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerClickHandler);
            else if (e.pointerDrag != null && e.dragging)
                ExecuteEvents.ExecuteHierarchy(over, e, ExecuteEvents.dropHandler);
            e.eligibleForClick = false;
            e.pointerPress = null;
            if (e.pointerDrag != null && e.dragging)
                ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.endDragHandler);
            e.dragging = false;
            e.pointerDrag = null;
            Hover(e, null);
        }

        // Exit the old object and its parents up to the one shared with the new; enter the new one's the same way.
        private static void Hover(PointerEventData e, GameObject target)
        {
            var old = e.pointerEnter;
            if (old == target)
                return;
            Transform common = null;
            for (var a = old != null ? old.transform : null; a != null && common == null; a = a.parent)
            {
                for (var b = target != null ? target.transform : null; b != null; b = b.parent)
                {
                    if (a == b)
                    {
                        common = a;
                        break;
                    }
                }
            }
            for (var t = old != null ? old.transform : null; t != null && t != common; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, e, ExecuteEvents.pointerExitHandler);
            e.pointerEnter = target;
            for (var t = target != null ? target.transform : null; t != null && t != common; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, e, ExecuteEvents.pointerEnterHandler);
        }
    }
}
