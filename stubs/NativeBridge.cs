// Stand-in for the phone's native plug-in bridge: camera permission, sharing and the web link that opened the app.
using UnityEngine;

public static class NativeBridge
{
    private static string sLink;

    public static void camera_permission()
    {
        Debug.Log("[native] camera permission requested");
    }

    public static void share(string message, string url, string title, string image, string subject)
    {
        Debug.Log("[native] share message=" + message + " url=" + url + " image=" + image);
    }

    /// <summary> Host side: the phone hands the app a web link. </summary>
    public static void OpenLink(string url)
    {
        sLink = url;
    }

    /// <summary> The pending web link (null if none); it is handed over once. </summary>
    public static string web2app_link()
    {
        string link = sLink;
        sLink = null;
        return link;
    }
}
