using UnityEngine;

public class ChannelUtils {
    public static Platform GetPlatform() {
        return Platform.Android;
    }
    public static string GetPlatformString() {
        return "2";
    }
    public static Channel GetChannelEnum() {
        string channelInt = GetChannel();
        return (Channel)System.Enum.Parse(typeof(Channel), channelInt);
    }

    public static string GetChannel() {
        string ss = ThirdPartySdkManager.Instance.GetChannelName();
        Debug.LogError("渠道：" + ss);
        return ss;
    }
}
