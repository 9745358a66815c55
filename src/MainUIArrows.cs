/*
 * Switches the arrow between its normal and placement images and records the current mode in
 * isInPlace.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainUIArrows : MonoBehaviour
{
    [SerializeField] private RawImage _normalImage;
    [SerializeField] private RawImage _placeImage;
    public                   bool     isInPlace;
    public void SetStat(bool isPlacement)
    {
        isInPlace               = isPlacement;
        _normalImage.enabled    = !isPlacement;
        _placeImage.gameObject.SetActive(isPlacement);
    }
}
