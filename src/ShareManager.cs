/*
 * The game's bridge to the phone's share: saves the picture to ConstantUtils.PrintScreenPath and
 * asks the Java share class to send that file to WeChat (chat or Moments) or QQ.
 */
using System.IO;
using UnityEngine;

public class ShareManager
{
    /// <summary>
    /// WeChat's own scene numbers: 0 chat, 1 Moments.
    /// </summary>
    public enum WechatShareScene
    {
        Friend,
        FriendRound
    }

    private const string ShareClassName = "com.telveto.jujing.ShareTools";

    public static string shareComponent;

    public static ShareManager Instance { get; } = new ShareManager();

    public void WechatShareImage(WechatShareScene scene, Texture2D texture)
    {
        new AndroidJavaClass(ShareClassName).CallStatic("WechatShareImage", SaveImage(texture), (int)scene);
    }

    public void QQShareImage(Texture2D texture)
    {
        new AndroidJavaClass(ShareClassName).CallStatic("QQShareImage", SaveImage(texture));
    }

    private static string SaveImage(Texture2D texture)
    {
        string path = ConstantUtils.PrintScreenPath;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, texture.EncodeToPNG());
        return path;
    }
}
