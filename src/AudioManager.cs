/*
 * Background music and sound effects on one persistent object with two AudioSources: the music
 * loops on one, effects play one-shot on the other by the audio names AssetManager caches. The
 * music and sound switches start from PlayerPrefs (on by default) and are kept there by
 * SaveBGMPreferences / SaveSFXPreferences, so a later start sees them.
 */
using System;
using Managers;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    private const string BgmKey = "BGMOn";
    private const string SfxKey = "SFXOn";

    private static AudioManager _instance;

    private AudioSource _bgmSource;
    private AudioSource _sfxSource;

    public static AudioManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject obj = new GameObject();
                DontDestroyOnLoad(obj);
                _instance = obj.AddComponent<AudioManager>();
                obj.name = _instance.GetType().ToString();
                _instance.Init();
            }
            return _instance;
        }
    }

    public bool IsMusicOn
    {
        get { return !_bgmSource.mute; }
        set { _bgmSource.mute = !value; }
    }

    public bool IsSoundOn { get; set; }

    private void Init()
    {
        _bgmSource = gameObject.AddComponent<AudioSource>();
        _bgmSource.loop = true;
        _sfxSource = gameObject.AddComponent<AudioSource>();
        IsMusicOn = PlayerPrefs.GetInt(BgmKey, 1) == 1;
        IsSoundOn = PlayerPrefs.GetInt(SfxKey, 1) == 1;
    }

    public void SaveBGMPreferences()
    {
        PlayerPrefs.SetInt(BgmKey, IsMusicOn ? 1 : 0);
    }

    public void SaveSFXPreferences()
    {
        PlayerPrefs.SetInt(SfxKey, IsSoundOn ? 1 : 0);
    }

    public void PlayBGM(AudioClip clip)
    {
        _bgmSource.clip = clip;
        _bgmSource.Play();
    }

    /// <summary>
    /// Plays the cached clip of that name once, when sound is on; callback runs when it ends.
    /// </summary>
    public void PlayOneShot(string name, Vector3 position = default, float volume = 1, float pitch = 1, Action callback = null)
    {
        AudioClip clip = AssetManager.Instance.GetAudioByPath(name);
        if (!IsSoundOn || clip == null)
        {
            return;
        }
        _sfxSource.transform.position = position;
        _sfxSource.volume = volume;
        _sfxSource.PlayOneShot(clip);
        if (callback != null)
        {
            Utils.UIUtils.DelayExeAction(clip.length, callback);
        }
    }
}
