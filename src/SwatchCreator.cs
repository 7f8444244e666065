/*
 * Builds a swatch picker from the texture lists of models that a DownloadController reports as
 * ready. Initialize creates the lookup tables and subscribes to the controller's model-ready and
 * new-texture events. SetSwatchUI then gives each model that has more than one texture a title
 * object and a cursor, and gives each of its textures a dimmed button under the product name
 * object. Each button's instance ID is written into its TextureStorage and mapped to the button's
 * CanvasGroup, so UpdatePanel can brighten that button when the texture arrives. Clicking a button
 * moves the model's cursor to it and raises OnPressTexture.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class SwatchCreator : MonoBehaviour
{
    [SerializeField] 
	private GameObject swatchesContainer;

    [SerializeField] 
	private GameObject cursorPrefab;
    
	[SerializeField] 
	private GameObject buttonPrefab;
    
	[SerializeField] 
	private GameObject productNameObject;
    
	[SerializeField] 
	private GameObject textSeparationPrefab;

	/// <summary>
	/// Keys come from a counter that starts at 0 on every SetSwatchUI call. Dictionary.Add throws
	/// on a key that is already present, so the table must be fresh, as Initialize and
	/// OnLevelWasLoaded make it, before each build.
	/// </summary>
	private Dictionary<int,GameObject> modelNameObjectDict;
	/// <summary>
	/// Maps a button container's instance ID, the same value stored in
	/// TextureStorage.ButtonInstanceID, to that container's CanvasGroup, so UpdatePanel can change
	/// its opacity.
	/// </summary>
	private Dictionary<int,CanvasGroup> buttonDict;
	
	private DownloadController dlCtrl;

	/// <summary>
	/// Gets the product name object's VerticalLayoutGroup once per SetSwatchUI call; the property
	/// hands out this same list, not a copy.
	/// </summary>
	private List<HorizontalOrVerticalLayoutGroup> horVertLayoutGroupList;

	public List<HorizontalOrVerticalLayoutGroup> HorVertLayoutGroupList
	{
		get { return horVertLayoutGroupList; }
	}

	/// <summary>
	/// Starting with an empty delegate lets the event be raised with no subscribers without a null
	/// check.
	/// </summary>
	public event Action<TextureStorage> OnPressTexture = delegate {};

	/// <summary>
	/// Must run before any download event, because it creates the tables that SetSwatchUI and
	/// UpdatePanel use. If the container is unset, it falls back to a child named "Swatches"; if no
	/// such child exists, Find returns null and the .gameObject access throws. With no controller,
	/// or no DownloadController on it, nothing subscribes and no swatches are ever built.
	/// </summary>
	public void Initialize(AppController controller)
    {
		if( swatchesContainer == null )
			swatchesContainer = transform.Find("Swatches").gameObject;
		
		modelNameObjectDict = new Dictionary<int,GameObject>();
		buttonDict = new Dictionary<int,CanvasGroup>();
		horVertLayoutGroupList = new List<HorizontalOrVerticalLayoutGroup>();
		if( controller != null )
		{
			dlCtrl = controller.GetComponent<DownloadController>();
			if( dlCtrl != null )
			{
				dlCtrl.OnModelReady += SetSwatchUI;
                dlCtrl.OnNewTextureStorage += UpdatePanel;
			}
		}
    }

	/// <summary>
	/// Unity calls this after a scene load. It resets the tables so the next build can Add keys
	/// from 0 again. Clearing the old list before replacing it also empties it for any caller still
	/// holding it through HorVertLayoutGroupList.
	/// </summary>
	void OnLevelWasLoaded()
	{
		modelNameObjectDict = new Dictionary<int,GameObject>();
		buttonDict = new Dictionary<int,CanvasGroup>();
		if( horVertLayoutGroupList != null )
		{
			horVertLayoutGroupList.Clear();
		}

		horVertLayoutGroupList = new List<HorizontalOrVerticalLayoutGroup>();
	}

	/// <summary>
	/// Unsubscribes so the DownloadController stops calling into this destroyed component.
	/// </summary>
	void OnDestroy()
	{
		if( dlCtrl != null )
		{
			dlCtrl.OnModelReady -= SetSwatchUI;
			dlCtrl.OnNewTextureStorage -= UpdatePanel;
			dlCtrl = null;
		}
	}

    private void UpdatePanel(object sender, NewStorageEventArg nsea)
    {
        // The indexer throws KeyNotFoundException for an ID that was never registered. For
        // example, a model with only one texture gets no buttons, and a button whose colour failed
        // to parse is destroyed before it is registered.
        CanvasGroup canvasG = buttonDict[nsea.ts.ButtonInstanceID];
        canvasG.alpha = 1;
    }

    /// <summary>
    /// The first loop only reads the first entry, naming the product object after that model's
    /// root; an empty dictionary leaves the name unchanged.
    /// </summary>
    private void SetSwatchUI(object sender, ModelReadyEventArg mrea)
	{
		IDictionary<GameObject, TextureStorage[]> dict = mrea.dict;
		foreach( KeyValuePair<GameObject,TextureStorage[]> entry in dict )
		{
			productNameObject.name = entry.Key.transform.root.name;
			break;
		}

		List<Cursor> cursors = new List<Cursor>();
		VerticalLayoutGroup verticalLayoutGroup = productNameObject.GetComponent<VerticalLayoutGroup>();
		horVertLayoutGroupList.Add( (HorizontalOrVerticalLayoutGroup) verticalLayoutGroup );

		// Sizes the panel before any buttons are added to it.
		SetProductNameObjectSize(dict);

		List<GameObject> separationTextsList = new List<GameObject>();

		int counter = 0;
		// Models with exactly one texture are skipped, since there is nothing to choose between. A
		// model with zero textures is not skipped: it gets a title and a cursor but no buttons.
		foreach( KeyValuePair<GameObject,TextureStorage[]> entry in dict )
		{
            TextureStorage[] texs = entry.Value;
            int texsCount = texs.Length;

            if( texsCount == 1 )
				continue;

			GameObject modelTitleObject = CreateModelNameObject(entry.Key.name, entry.Value);
			// The counter only advances for models that actually get a title.
			modelNameObjectDict.Add(counter++, modelTitleObject);

			Cursor cursor = CreateCursorObject(cursors, modelTitleObject.transform);

			// Holds the first button that is created without error for this model; null entries
			// and failed colours do not count.
			Transform firstButtonTransform = null;
			foreach( TextureStorage ts in texs )
			{
				if( ts == null )
				{
					Debug.Log("TextureStorage appears to be null with " + modelTitleObject.name);
					continue;
				}
				GameObject textureObject = CreateButton(ts, cursor);
				// Besides a null storage, this also catches a container destroyed in
				// ButtonSwatchObject, because Unity's == reports a destroyed object as null.
				if( textureObject == null )
				{
					continue;
				}
				if( firstButtonTransform == null )
				{
					firstButtonTransform = textureObject.transform;
				}
			}

			// Headers are added only when the dictionary holds three or more models, counting the
			// single-texture ones.
			bool moreThanOneObject = dict.Count > 2;
			if( moreThanOneObject )
			{
				GameObject separationText = Instantiate( textSeparationPrefab );
				separationTextsList.Add( separationText );
				separationText.transform.SetParent( productNameObject.transform, false );
				// Buttons are also inserted as first sibling, so a model with buttons t1, t2, t3
				// yields header, t3, t2, t1. The next model's buttons and header go in front of
				// that, so each header precedes its own buttons and later models come first.
				separationText.transform.transform.SetAsFirstSibling();
				Text separationTextComp = separationText.GetComponentInChildren<Text>();
                separationTextComp.text = entry.Key.name;
			}

			if( firstButtonTransform != null )
			{
				// Starts the cursor on whichever child of the first button has the smallest local
				// x.
				cursor.CurrentButtonTransform = GetFirstItemUnderLayout( firstButtonTransform );

				CanvasGroup canvasGroup = firstButtonTransform.GetComponent<CanvasGroup>();
				if( canvasGroup != null )
				{
					// Shows the first button at full opacity as the initial selection; the other
					// buttons stay at 0.3.
					canvasGroup.alpha = 1;
				}
			}
			// Puts later models ahead of earlier ones among the swatch container's children.
			modelTitleObject.transform.SetAsFirstSibling();
		}

		// If only one model produced a header, that lone header is removed at once so the layout
		// never shows it.
		if( separationTextsList.Count == 1 )
		{
			DestroyImmediate( separationTextsList[0] );
			separationTextsList.Clear();
		}
		separationTextsList = null;
    }

	/// <summary>
	/// The height is the button prefab's height times the total texture count of models with more
	/// than one texture. Models with 3, 1 and 4 textures give 7 rows, so with 40-unit buttons the
	/// height is 280. Null array entries are still counted. The pivot is set to the bottom-left,
	/// and the anchored position is reset to zero.
	/// </summary>
	private void SetProductNameObjectSize(IDictionary<GameObject, TextureStorage[]> dict)
	{
		int numTexts = 0;
		foreach( KeyValuePair<GameObject,TextureStorage[]> entry in dict )
		{
			TextureStorage[] texs = entry.Value;
			int texsCount = texs.Length;
			if( texsCount == 1 )
				continue;

			numTexts += texsCount;
		}

		RectTransform rectTransformProductName = productNameObject.GetComponent<RectTransform>();
		rectTransformProductName.anchoredPosition = Vector2.zero;
		rectTransformProductName.pivot = new Vector2(0,0);

		GameObject buttonPrefabRef = buttonPrefab;
		RectTransform buttonRect = buttonPrefabRef.GetComponent<RectTransform>();
		rectTransformProductName.sizeDelta = new Vector2( rectTransformProductName.sizeDelta.x, buttonRect.sizeDelta.y * numTexts );
	}

	private GameObject CreateModelNameObject(string name, TextureStorage[] ts)
	{
		GameObject modelNameObject = new GameObject( name );
		modelNameObject.transform.SetParent( swatchesContainer.transform, false );
		// Adding a RectTransform to a new GameObject replaces its plain Transform. The pivot is
		// set to the left-middle.
		RectTransform modelNameRect = modelNameObject.AddComponent<RectTransform>();
		modelNameRect.pivot = new Vector2(0,0.5f);
		return modelNameObject;
	}

	/// <summary>
	/// Saves the world position before moving the anchors and pivot to the left side, then restores
	/// it, so the panel does not visibly jump.
	/// </summary>
	private void SetPanelDimensions(GameObject panelObject)
	{
		RectTransform panelRectTransform = panelObject.GetComponent<RectTransform>();
		Vector3 position = panelRectTransform.position;
	
		panelRectTransform.anchorMax = panelRectTransform.anchorMin = new Vector2(0,0.5f);
		panelRectTransform.anchoredPosition = Vector2.zero;
		panelRectTransform.pivot = new Vector2(0,0);

		panelRectTransform.position = position;
	}

	private Cursor CreateCursorObject(List<Cursor> cursors, Transform modelNameObjectTr)
	{
		GameObject cursorObj = Instantiate( cursorPrefab );
		// Passing false keeps the prefab's local layout relative to the title object.
		cursorObj.transform.SetParent( modelNameObjectTr, false );
		
		Cursor cursor = cursorObj.GetComponent<Cursor>();		
		cursors.Add(cursor);
		return cursor;
	}

	/// <summary>
	/// Returns the direct child with the smallest localPosition.x; because the comparison is
	/// strict, a tie keeps the earlier child. Returns null when there are no children. Every child
	/// needs a RectTransform, or the x read throws.
	/// </summary>
	private Transform GetFirstItemUnderLayout(Transform tr)
	{
		float curr = float.PositiveInfinity;
		Transform ret = null;
		foreach( Transform item in tr )
		{
			RectTransform rtr = item.GetComponent<RectTransform>();
			float itemPos = rtr.localPosition.x;
			if( itemPos < curr )
			{
				curr = itemPos;
				ret = item;
			}
		}
		return ret;
	}

    /// <summary>
    /// The container is created before its swatch. If the colour parse fails, ButtonSwatchObject
    /// destroys the container and the check below returns null, so no text is set.
    /// </summary>
    private GameObject CreateButton(TextureStorage ts, Cursor cursor)
    {
		if( ts == null )
		{
			Debug.LogError("Texture storage is null for " + productNameObject.name);
			return null;
		}
    	GameObject buttonContainer = ButtonContainer(productNameObject, ts.TextureName);

    	ButtonSwatchObject(buttonContainer, productNameObject, ts, cursor);
		if( buttonContainer == null )
		{
			return null;
		}

    	ButtonTextObject(buttonContainer, ts.TextureName);

    	return buttonContainer;
    }

    private GameObject ButtonContainer(GameObject panelObject, string swatchName)
    {
    	// Init on ButtonContainerReferences runs before any of its references are read. The
    	// container goes first in the panel, so later buttons appear before earlier ones.
    	GameObject container = Instantiate(buttonPrefab);
		container.GetComponent<ButtonContainerReferences>().Init();
		container.name = "ButtonContainer_" + swatchName;
		container.transform.SetParent(panelObject.transform, false);
        container.transform.SetAsFirstSibling();

		return container;
    }

	private void ButtonTextObject(GameObject buttonContainer, string swatchName)
	{
		GameObject button = buttonContainer.GetComponent<ButtonContainerReferences>().TextObject;
		button.name					= "Text_" + swatchName;
		button.GetComponent<Text>().text = swatchName;
		button.transform.SetParent(buttonContainer.transform);
	}

    /// <summary>
    /// The click listener captures this cursor, button and storage, so each button reports its own
    /// texture. The listener is registered on the container's Button, not on the inner button
    /// object.
    /// </summary>
    private void ButtonSwatchObject(GameObject buttonContainer, GameObject panelObject, TextureStorage ts, Cursor cursor)
    {
		ButtonContainerReferences containerReferences = buttonContainer.GetComponent<ButtonContainerReferences>();
    	GameObject btnObj = containerReferences.ButtonObject;
		btnObj.name					= "Button_" + ts.TextureName;
		
        // Setup delegate on click
        Button btn = buttonContainer.GetComponent<Button>();
        btn.onClick.AddListener(() => 
        {
        	ActionButtonOnClickSwatch(cursor, btnObj.transform, ts); 
        });

		Texture2D tex = ts.Swatch;

        // SwatchColor is read as RRGGBB hex; for example, "FF8000" gives r=255, g=128, b=0,
        // painted over 128×128 = 16384 pixels. A null string, a string shorter than six characters
        // or a non-hex string throws inside the try block.
        if (tex == null) //Transforms tex into 128x128 solid color
        {
            string swatch = ts.SwatchColor;
            try
            {
                byte r = byte.Parse(swatch.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
                byte g =  byte.Parse(swatch.Substring(2,2), System.Globalization.NumberStyles.HexNumber); 
                byte b =   byte.Parse(swatch.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
			    tex = new Texture2D(128, 128);
                Color color = new Color32(r,g,b,255);
                Color[] pixels = new Color[tex.width * tex.height];
                for (int p = 0; p < pixels.Length; p++)
                    pixels[p] = color;
                tex.SetPixels(pixels);
                tex.Apply();
            }
            catch( Exception ex )
            {
				Debug.Log(ex);
				
				// On failure, the error is logged and reported, the container is destroyed and the
				// method returns before the sprite, opacity and ID are set, so buttonDict gets no
				// entry for it.
				Analytics.SendAnalytic(
                    "TrackError",
                    new string[] {"Appname", "Product", "Exception", "Class", "Method"},
                    new object[] {AppController.Instance.ApplicationName, ts.ModelObject.name, ex.Message, this.GetType().ToString(), "ButtonSwatchObject"});
				
				UnityEngine.Object.DestroyImmediate(buttonContainer);
                return;
            }
        }

		GameObject button = containerReferences.ButtonObject;
        Image image = button.GetComponent<Image>();
        // The sprite covers the whole texture, with its pivot at the top-right corner.
        image.sprite = Sprite.Create(tex, new Rect (0f, 0f, (float) tex.width, (float) tex.height), new Vector2(1f,1f));
        
        CanvasGroup canvasGroup = buttonContainer.GetComponent<CanvasGroup>();
        // Buttons start dimmed until UpdatePanel or the first-button selection raises them to 1.
        canvasGroup.alpha = 0.3f;
        // The ID is written back into the storage so a later new-texture event can find this
        // button.
        int id = ts.ButtonInstanceID = buttonContainer.GetInstanceID();
        buttonDict.Add(id, canvasGroup);
    }

	/// <summary>
	/// Moves the cursor before raising the event, so subscribers see the updated selection.
	/// </summary>
	public void ActionButtonOnClickSwatch(Cursor cursor, Transform tr, TextureStorage sw)
	{
		cursor.CurrentButtonTransform = tr;
		OnPressTexture(sw);
	}
}
