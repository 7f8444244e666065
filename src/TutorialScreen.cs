/*
 * Fetches the intro and help images named in the config and shows them as sprites on UI Images.
 * SetFromAppConfig starts one coroutine per image. Each coroutine joins the data URL with the
 * image path, downloads a texture, wraps it in a sprite and passes it to a callback that stores it
 * in a field. The Set methods change an Image only once their sprite is non-null.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;

public class TutorialScreen : MonoBehaviour, ISetFromConfig 
{
	[SerializeField] 
	private Image tutorialImage;

    [SerializeField]
    private Image helpImage;

	[SerializeField]
	private Sprite sprite3D;

    [SerializeField]
    private Sprite arScreenSprite;

    [SerializeField]
    private Sprite helpScreenSprite;

	void Awake()
	{
		Helper.CheckReference(tutorialImage, "TutorialSprite");
	}

	public void SetFromAppConfig(ConfigSettings config)
	{
		Images imagesRef = config.images;

		if (imagesRef == null)
		{
			Debug.Log ("No Images object on config");
			return;
		}

		string dataUrl = "http://jalrovex.example/" + config.dataURL;
		StartCoroutine (GetScreenFromServer (imagesRef.introScreenURL, dataUrl, (Sprite result) => {
			arScreenSprite = result;
		}));


		StartCoroutine (GetScreenFromServer (imagesRef.helpScreenURL, dataUrl, (Sprite result) => {
			helpScreenSprite = result;
		}));

	}

	IEnumerator GetScreenFromServer(string item, string dataUrl, Action<Sprite> action)
	{
		string url = item;
		// If the path is null or empty, nothing is downloaded and the field keeps its serialized
		// sprite.
		if (!string.IsNullOrEmpty (url)) 
		{
			Sprite tempSprite = null;
			url = dataUrl + url;
			yield return StartCoroutine (SetSprite(url, (Sprite result) => {
				tempSprite = result;
			}));
			// If the texture failed to load, tempSprite is still null here, so the field is
			// overwritten with null.
			action.Invoke(tempSprite);
		}
	}

	IEnumerator SetSprite(string url, Action<Sprite> action)
	{
		Texture2D textureArSprite = null;
		yield return StartCoroutine (Download.LoadAsset (url, (Texture2D result) => { textureArSprite = result; }, false));
		if( textureArSprite == null )
		{
			Debug.Log ("No texture");
			yield break;
		}
		
		// The Rect spans the full texture, and the pivot (0.5, 0.5) is its centre.
		Sprite sprite = Sprite.Create(textureArSprite, new Rect (0f, 0f, (float)textureArSprite.width, (float)textureArSprite.height), new Vector2 (0.5f, 0.5f));
		action.Invoke (sprite);
	}

	public bool HasTutorialScreen 
	{
		get { return arScreenSprite != null; }
	}

	public void SetArEntryScreen()
	{
        if (!arScreenSprite)
            return;

		tutorialImage.sprite = arScreenSprite;
	}

    public void SetHelpScreen()
    {
        if (!helpScreenSprite)
            return;

        helpImage.sprite = helpScreenSprite;
    }
	
	public void Set3DHelpScreen()
	{
		if (!sprite3D)
			return;

        helpImage.sprite = sprite3D; 
    }
}
