/*
 * Holds one playing sound's state: its AudioSource, the volume to restore, a target duration,
 * elapsed time, a completion callback and a singleton flag. These are exposed through plain
 * properties.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;

[Serializable]
public class SoundEffect : MonoBehaviour
{
    // INTERFACE (  IN  -  OUT  )
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private float originalVolume;
    [SerializeField] private float duration;
    [SerializeField] private float playbackPosition;
    [SerializeField] private float time;
    [SerializeField] private Action callback;
    [SerializeField] private bool singleton;

    // INTERFACE ( GET  -  SET )
    public string Name { get { return audioSource.clip.name; } }
    public float Length { get { return audioSource.clip.length; } }
    public float PlaybackPosition { get { return audioSource.time; } }
    public AudioSource Source { get { return audioSource; } set { audioSource = value; } }
    public float OriginalVolume { get { return originalVolume; } set { originalVolume = value; } }
    public float Duration { get { return duration; } set { duration = value; } }
    public float Time { get { return time; } set { time = value; } }
    /// <summary>
    /// Elapsed fraction. Example: Time 1.5 over Duration 3 gives 0.5; a zero Duration yields
    /// infinity or NaN.
    /// </summary>
    public float NormalisedTime { get { return Time / Duration; } }
    public Action Callback { get { return callback; } set { callback = value; } }
    public bool Singleton { get { return singleton; } set { singleton = value; } }
}
