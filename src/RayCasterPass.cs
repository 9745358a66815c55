/*
 * Re-sends pointer events on this object to every other object that a fresh raycast hits at the
 * same pointer position, so elements underneath also react. A click goes out as a pointer up, a
 * press as a pointer down, and a release as a submit and then a click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

    public class RayCasterPass : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            this.PassEvent(eventData, ExecuteEvents.pointerUpHandler);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            this.PassEvent(eventData, ExecuteEvents.pointerDownHandler);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            this.PassEvent(eventData, ExecuteEvents.submitHandler);
            this.PassEvent(eventData, ExecuteEvents.pointerClickHandler);
        }

        public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function) where T : IEventSystemHandler
        {
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(data, results);
            GameObject current = data.pointerCurrentRaycast.gameObject;
            for (int i = 0; i < results.Count; i++)
            {
                // Skips the object that already received the event, so every other hit gets it,
                // not just the next one down.
                if (current != results[i].gameObject)
                {
                    ExecuteEvents.Execute(results[i].gameObject, data, function);
                }
            }
        }
    }
