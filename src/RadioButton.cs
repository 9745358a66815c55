/*
 * An on/off switch: a tap flips isTrue, and every setting of isTrue (tap or code) calls
 * onValueChanged with the value, so the owner draws the switch.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class RadioButton : MonoBehaviour, IPointerClickHandler
{
    public Action<bool> onValueChanged;

    private bool _isTrue;

    public bool isTrue
    {
        get { return _isTrue; }
        set
        {
            _isTrue = value;
            onValueChanged?.Invoke(value);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        isTrue = !isTrue;
    }
}
