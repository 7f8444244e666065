/*
 * Shares the file that ScreenshotHandle last wrote, with the message set earlier through
 * SetSharingMessage. onDone runs whether or not a picture existed.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Shares the last snapshot through the phone's share sheet
/// </summary>
public static class Sharing
{
    private static string sharingMessage;

    public static void SetSharingMessage(string message)
    {
        sharingMessage = message;
    }

    public static void SharePicture(string productName, string prodId, Action onDone)
    {
        string image = ScreenshotHandle.LastSnapshotPath;
        if (File.Exists(image))
        {
            Debug.Log("Sharing " + productName + " " + prodId);
            // The message is null when SetSharingMessage was never called.
            NativeBridge.share(sharingMessage, null, productName, image, productName);
        }
        else
        {
            Debug.LogWarning("No snapshot to share");
        }

        if (onDone != null)
        {
            onDone();
        }
    }
}
