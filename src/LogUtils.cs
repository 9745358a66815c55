using UnityEngine;

/// <summary>
/// The game's log, written through UnityEngine.Debug. A forced line (force true) is written even
/// while ApplicationController has the engine's log switched off (isDebugLog false).
/// </summary>
public static class LogUtils
{
    public static void Log(string message, bool force = false)
    {
        Write(message, force, false);
    }

    public static void LogError(string message, bool force = false)
    {
        Write(message, force, true);
    }

    private static void Write(string message, bool force, bool isError)
    {
        bool enabled = Debug.unityLogger.logEnabled;
        Debug.unityLogger.logEnabled = enabled || force;
        if (isError)
        {
            Debug.LogError(message);
        }
        else
        {
            Debug.Log(message);
        }
        Debug.unityLogger.logEnabled = enabled;
    }
}
