/*
 * Reports a fixed Android platform and platform code "2", reads the channel name from
 * ThirdPartySdkManager, logs it, and parses it by exact name into the Channel enum.
 */
using UnityEngine;

public class ChannelUtils {
    public static Platform GetPlatform() {
        return Platform.Android;
    }
    public static string GetPlatformString() {
        return "2";
    }
    public static Channel GetChannelEnum() {
        string channelName = GetChannel();
        return (Channel)System.Enum.Parse(typeof(Channel), channelName);
    }

    public static string GetChannel() {
        string channelName = ThirdPartySdkManager.Instance.GetChannelName();
        Debug.LogError("渠道：" + channelName);
        return channelName;
    }
}
