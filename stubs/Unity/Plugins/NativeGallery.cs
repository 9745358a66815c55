// Stands in for the NativeGallery plug-in (the phone's picture picker): permission is granted, and a pick
// hands the callback, on a later frame, the path the host put in HostPickedImagePath (null: nothing picked).
using UnityEngine;

public static class NativeGallery
{
    public enum Permission
    {
        Denied,
        Granted,
        ShouldAsk
    }

    public delegate void MediaPickCallback(string path);

    // The picture the host "picks" in the gallery; null = the user backs out.
    public static string HostPickedImagePath;

    public static Permission CheckPermission()
    {
        return Permission.Granted;
    }

    public static Permission RequestPermission()
    {
        return Permission.Granted;
    }

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        string path = HostPickedImagePath;
        EngineHost.WriteLog("gallery: picked " + (path ?? "nothing"));
        EngineHost.Post(() => callback?.Invoke(path));
        return Permission.Granted;
    }
}
