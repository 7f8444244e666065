using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Takes the snapshot of the screen and keeps it as the last snapshot for sharing
/// </summary>
public class ScreenshotHandle
{
    private GameObject vignette;

    public static string LastSnapshotPath
    {
        get { return Path.Combine(Application.persistentDataPath, "snapshot.png"); }
    }

    public ScreenshotHandle(GameObject vignette)
    {
        this.vignette = vignette;
    }

    public void SaveScreenshot(MonoBehaviour runner, Action<Texture2D> onDone, Action<Texture2D> freezeCallback)
    {
        runner.StartCoroutine(CaptureScreen(onDone, freezeCallback));
    }

    private IEnumerator CaptureScreen(Action<Texture2D> onDone, Action<Texture2D> freezeCallback)
    {
        // the frame has to be rendered before reading it
        yield return new WaitForEndOfFrame();

        Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();

        // whites out the screen while the picture is stored
        Helper.SetActiveWithCheck(vignette, true);
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllBytes(LastSnapshotPath, texture.EncodeToPNG());
        yield return null;
        Helper.SetActiveWithCheck(vignette, false);

        if (freezeCallback != null)
        {
            freezeCallback(texture);
        }
        if (onDone != null)
        {
            onDone(texture);
        }
    }
}
