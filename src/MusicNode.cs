/*
 * Serializable description of a scene's background music handover, edited in the Unity Inspector,
 * with DOTween available for timed fades.
 */
using UnityEngine;
using DG.Tweening;

public enum MusicTransition
{
    Swift,
    LinearFade,
    CrossFade
}
[System.Serializable]
public struct BackgroundMusic
{
    /// <summary>
    /// HideInInspector keeps this out of the Inspector, so code has to assign it.
    /// </summary>
    [HideInInspector]
    public AudioClip        CurrentClip;        //Play when you enter the scene

    public AudioClip        NextClip;           //Where to go and play when entering the next scene

    public MusicTransition  MusicTransition;    //During the transition, the background music of the current scene will fade out and the background music of the next scene will fade in

    /// <summary>
    /// Range only limits the Inspector slider; code can still assign values outside 0 to 10.
    /// </summary>
    [Range(0, 10)]
    public float TransitionDuration;            //Duration of music fade in and fade out
}
