/*
 * A countdown label: StartTime(seconds) shows the time left as HH:mm:ss through timeTxtFormat and
 * counts down with the game clock. At zero it calls endAction, then stops when isOnce is set, else
 * starts the same countdown again. CloseTimer stops it; ResetTimer also drops endAction and isOnce.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Timer : Text
{
    public string timeTxtFormat = "{0}";
    public bool isOnce;
    public Action endAction;

    private long _duration;
    private float _rest;
    private bool _isRunning;

    public void StartTime(long seconds)
    {
        _duration = seconds;
        _rest = seconds;
        _isRunning = true;
        ShowTime();
    }

    public void CloseTimer()
    {
        _isRunning = false;
    }

    public void ResetTimer()
    {
        CloseTimer();
        endAction = null;
        isOnce = false;
    }

    private void Update()
    {
        if (!_isRunning)
        {
            return;
        }
        _rest -= Time.deltaTime;
        if (_rest <= 0)
        {
            _rest = 0;
            _isRunning = !isOnce && _duration > 0;
            ShowTime();
            if (_isRunning)
            {
                _rest = _duration;
            }
            endAction?.Invoke();
            return;
        }
        ShowTime();
    }

    private void ShowTime()
    {
        long sec = (long)Math.Ceiling(_rest);
        text = string.Format(timeTxtFormat, string.Format("{0:D2}:{1:D2}:{2:D2}", sec / 3600, sec % 3600 / 60, sec % 60));
    }
}
