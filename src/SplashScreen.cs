/*
 * Loads a fixed splash texture from Resources and shows it as a sprite on a centre-anchored image.
 */
using UnityEngine;
using UnityEngine.UI;

public class SplashScreen : MonoBehaviour
{
    [SerializeField]
    private Image image;

    void Awake()
    {
        RectTransform rt = GetComponent<RectTransform>();
        // Both anchors at the centre, so the rect stays centred and does not stretch with its
        // parent.
        rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
        Sprite sprite = InitLoadingScreen();

        // Uses the serialized image if set, otherwise an Image on this object; with neither, it
        // logs an error and skips the sprite.
        if (image == null)
        {
            image = GetComponent<Image>();
            if (image == null)
            {
                Debug.LogError("Missing Image component for splash screen");
            }
        }

        if (image != null)
        {
            image.sprite = sprite;
        }
    }

    Sprite InitLoadingScreen()
    {
        string pngName = null;
        string path = null;
        pngName = "1536x2048";
        path = "Splash/" + pngName;
        Texture2D texture = Resources.Load(path) as Texture2D;
        if (texture == null)
        {
            Debug.LogError("Missing splash screen");
            // Logs the error and pauses the editor when the texture is missing.
            Debug.Break();
        }
        // Sprite covers the whole texture, with its pivot at the centre.
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        return sprite;
    }
}
