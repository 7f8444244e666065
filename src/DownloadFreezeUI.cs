/*
 * Loads the freeze-mode picture named in the app config and shows it on a UI Image, then removes
 * this component. The address is a fixed base plus the layout URL plus the configured path, and
 * the download coroutine turns the returned bytes into a centered sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using MiniJSON;

public class DownloadFreezeUI : MonoBehaviour, ISetFromConfig
{
    [SerializeField]
    private Image freezeModeImage;

    #region ISetFromConfig implementation

    public void SetFromAppConfig(ConfigSettings config)
    {
        string serverUrl = "http://content.example/" + Singleton<AppController>.Instance.LayoutURL;
        Images images = config.images;
        if (images == null)
        {
            return;
        }
        string path = images.freezeNoImageSavedURL;

        if (path == null)
        {
            Destroy(this);
            return;
        }

        // The coroutine runs on the AppController, so it does not depend on this component, which
        // destroys itself when done.
        Singleton<AppController>.Instance.StartCoroutine(GetDataFromServer(serverUrl, path));
    }

    IEnumerator GetDataFromServer(string serverUrl, string url)
    {
        byte[] bytes = null;
        string path = serverUrl + url;
        yield return Singleton<AppController>.Instance.StartCoroutine(Download.LoadAsset(path, (result) => bytes = result, false, true));
        
        // LoadImage replaces this 4x4 placeholder size with the decoded image's own size.
        Texture2D texture = new Texture2D(4, 4);
        texture.LoadImage(bytes);

        freezeModeImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));

        freezeModeImage.preserveAspect = true;

        Destroy(this);
    }

    #endregion
}
