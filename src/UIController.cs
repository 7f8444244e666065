/*
 * Drives the AR app's main UI. Initialize wires up the child title, loading bar, central button
 * and button panel, subscribes to product requests, mini-mode and product data, and builds the
 * screenshot handle around the vignette. Most Set methods delegate to UIView and toggle objects
 * through Helper. Freeze mode exists only when SetFromAppConfig enables it. SetRealView then arms
 * freezeModeCallback, SetSharing passes it to the screenshot, and SetFreezeView disarms it and
 * rebuilds the saved camera pose through FreezeDataCallback. The scan button's colour and
 * clickability follow the marker quality passed to GetFrameQuality.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

[DisallowMultipleComponent]
public class UIController : MonoBehaviour, IAppStateListener, IGUIControl, ISetFromConfig, IMovementEventListener, IUserDefinedTargetFrameQualityListener
{
	/// <summary>
	/// Empty delegates let these events be raised without null checks.
	/// </summary>
	public event EventHandler<EventArgs> 	   OnResetTransform = delegate {};
	public event EventHandler<PredicateEventArg> OnLightPress = delegate {};
	public event EventHandler<PredicateEventArg> OnTapUIController = delegate {};
	
	[SerializeField]
	private GameObject resetTransformBtn; //Reset transform button of UI

	[SerializeField]
	private GameObject scanBtn;//Scan button.
	//Whites out the screen and prevents clicking on the swatch or buttons. Whites out the screen when sharing too
	[SerializeField]
	private GameObject vignette;
	[SerializeField]
	private UIView uiView;
	[SerializeField]
	private MiniMode miniMode;
	[SerializeField] 
	private LightButton lightProvider;

    [SerializeField]
    private GameObject freezeCameraPrefab;

    [SerializeField]
    private UICornerFX uiCorner;

	[SerializeField] 
	private GameObject freezeIssue;
	[SerializeField] 
	private GameObject freezeBtn;

	[SerializeField]
	private TitleText titleText;
	[SerializeField] 
	private LoadingBar loadingBar;

	/// <summary>
	/// Holds -1 until the first report, which matches the gray, non-clickable case.
	/// </summary>
	private int markerQuality = -1;
	private Button scanBtnComp;
	
	/// <summary>
	/// Set from product data; true only when the product's light mode is "two_state".
	/// </summary>
	private bool 				hasLight;

    public int fontSize = 12;

    private GameObject camera3D;

	private string prodId;

	private DownloadController dlCtrl;
	private AppController appController;

	private ISwatch swatch;

	private ScreenshotHandle screenshot;
	private TextureStorage currentSwatchTexture;

	/// <summary>
	/// Armed by SetRealView, cleared by SetFreezeView, and passed to the screenshot in SetSharing.
	/// </summary>
	private Action<Texture2D> freezeModeCallback;
	private FreezeView freezeView;

	/// <summary>
	/// Created once and reused, so UnregisterMovementEvent removes the very delegate instance that
	/// RegisterMovementEvent added.
	/// </summary>
	private Action movementStartedHandler;

    public int MarkerQuality
    {
        get{ return markerQuality; }
    }

	/// <summary>
	/// Gates scan button visibility in OnRotation and HandleOnGyroReady; HandleOnModelReady and
	/// HandleOnQuit set and clear it.
	/// </summary>
	bool isModelReady;

	/// <summary>
	/// The quality is stored before the uiView check. Values -1 and 0 give gray and disable
	/// scanning; 1 and 2 give white and enable it; any other value keeps the default grey and
	/// leaves interactable unchanged. scanBtnComp is cached in Initialize, which must run first.
	/// </summary>
	public void GetFrameQuality(int quality)
	{
		markerQuality = quality;
		//Kind a hack to prevent null pointer exception at autofocustask (called by buttonpanel)
		if( uiView == null )
			return;
		
		Color color = Color.grey;
		switch(quality)
		{
        case -1:
			color = Color.gray;
			if( scanBtn != null )
        		scanBtnComp.interactable = false; 
            break;
        case 0:
			color = Color.gray;
			if( scanBtn != null )
        		scanBtnComp.interactable = false; 
			break;
		case 1:
			color = Color.white;
			if( scanBtn != null )
        		scanBtnComp.interactable = true; 
			break;
		case 2:
			color = Color.white;
			if( scanBtn != null )
        		scanBtnComp.interactable = true; 
			break;
		}
		
		uiView.SetScanBtnColor(color);
	}

	public void GetImageTarget(Vuforia.ObjectTracker imageTracker)
	{
    }

	public ScreenshotHandle ScreenShot
	{
		get{ return screenshot; }
	}

	public TextureStorage CurrentSwatchTexture
	{
		get{ return currentSwatchTexture; }
	}
        
    public FreezeView FreezeViewObject
    {
        get{ return freezeView; }
    }

	/// <summary>
	/// Each GetComponentInChildren lookup finds only active children; a missing child makes the
	/// following call throw. The ISwatch is looked up on this same GameObject.
	/// </summary>
	public void Initialize(AppController controller, DownloadController newDownloadManager)
    {
        SetAllTextsFontSize();

		GetComponentInChildren<TitleText>().Initialize(newDownloadManager, this);

		GetComponentInChildren<LoadingBar>().Initialize(controller);

        CentralButtonController centralButton = GetComponentInChildren<CentralButtonController>();
        centralButton.Init(newDownloadManager);
        
        ButtonPanel buttonPanel = GetComponentInChildren<ButtonPanel>();
        buttonPanel.Initialize(controller.GetComponent<AppStateMachine>());

		scanBtnComp = scanBtn.GetComponent<Button>();

		appController = controller;
		controller.OnProductRequest += HandleOnProductRequest;

        Helper.SetActiveWithCheck(vignette, false, "Vignette");

		if( miniMode != null )
		{
        	miniMode.OnMiniMode         += HandleOnMiniMode;
		}

		dlCtrl = newDownloadManager;
		dlCtrl.OnProductDataEvent += HandleProductReady;

		swatch = (ISwatch)GetComponent(typeof(ISwatch));

		screenshot = new ScreenshotHandle(vignette);

		uiView.Initialize();
    }

	void HandleOnProductRequest (object sender, ProductRequestEventArg prea)
	{
		// Remembers the product ID for sharing; SetDiscover clears it again.
		prodId = prea.name;
		uiView.HandleOnProductRequest (prea.view);
	}

	public void HandleOnModelReady()
	{
		isModelReady = true;

	}

	public void HandleOnQuit()
	{
		isModelReady = false;
	}

	/// <summary>
	/// Unsubscribes from the download controller, the mini mode and the app controller; movement
	/// handles must be released through UnregisterMovementEvent.
	/// </summary>
	void OnDestroy()
	{
		resetTransformBtn = scanBtn = null;

		if( dlCtrl != null )
		{
			dlCtrl.OnProductDataEvent -= HandleProductReady;
			dlCtrl = null;
		}

		if( miniMode != null )
		{
			miniMode.OnMiniMode -= HandleOnMiniMode;
		}

		if( appController != null )
		{
			appController.OnProductRequest -= HandleOnProductRequest;
		}
	}

    private void SetAllTextsFontSize()
    {
        // FindObjectsOfType returns active Text components in every loaded scene, not only those
        // under this UI.
        Text[] texts = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>();
        foreach (Text tex in texts)
        {
            tex.fontSize = fontSize;
        }
    }

    private void HandleOnMiniMode(bool value)
    {
        uiView.HandleOnMiniMode(value);
    }
	
	public void SetLight()
	{
		// The press happens first, so IsLightOn already reflects the new state when the event is
		// raised.
		lightProvider.PressLightButton();
		OnLightPress(null, new PredicateEventArg(lightProvider.IsLightOn));
	}

	public bool GetFreezeStorage()
	{
		// Returns false whenever freeze mode was not enabled by the config.
		if( freezeView == null )
			return false;
		return freezeView.GetFreezeStorage();
	}
	
	public void SetDiscover(string str)
	{
		uiView.SetDiscover(str);
		prodId = null;
	}

	public void Set3DView()
	{
		uiView.Set3DView();

		// GameObject.Find only finds active objects by name. SetScan reuses this cached camera, so
		// it stays null until this method runs.
		camera3D = GameObject.Find("3DCamera");
		Helper.SetActiveWithCheck(camera3D, false);
	}

	public void SetTutorial()
	{
		swatch.ResetSwatch(this);
		uiView.SetTutorial();
	}

	public void SetScan()
	{
		uiView.SetScan();
		Helper.SetActiveWithCheck(camera3D, false);
	}

	public void SetSharing(bool enterSharing)
	{
		if( enterSharing )
		{
			// Freeze data is saved before this UI is hidden, so the screenshot does not include
			// the interface. OnScreenshotDone shows the UI again.
			if( freezeView != null )
			{
				AppController ac = AppController.Instance;

				Camera cam = ac.arCamera.GetComponentInChildren<Camera>();
				Matrix4x4 proj = ac.arCamera.GetComponentInChildren<Camera>().projectionMatrix;
		        freezeView.GetTransforms( ac.ProductGameObject.transform.Find("Container"), ac.arCamera.transform, proj);
		        freezeView.SaveData(FreezeView.FreezeSaving.Local);
			}

			Helper.SetActiveWithCheck(gameObject, false, null);

			screenshot.SaveScreenshot(AppController.Instance, OnScreenshotDone, freezeModeCallback); 
		}
		else
		{
			uiView.SetShareOff();
		}
	}

	void SaveCameValue()
	{

	}

	public void SetSwatchOn(bool value)
	{
		// Subscribers receive whether the current product supports the light.
		OnTapUIController(this, new PredicateEventArg(hasLight));
		uiView.SetSwatchOn(value);
	}

	public void SetHelp()
	{
		uiView.SetHelp();
	}

	public void SetFreezeView()
	{
		if( freezeView == null )
		{
			Debug.Log("FreezeView object on UIController is null");
			return;
		}

		if( freezeView != null )
		{
			// With the callback cleared, a screenshot taken from here passes null to
			// SaveScreenshot instead of the freeze view's callback.
			freezeModeCallback = null;
		}

		freezeView.GetItems(this, FreezeDataCallback);

		uiView.SetFreezeView();
	}

	/// <summary>
	/// The freeze camera prefab shows the saved picture. The 3DCamera then clears only depth and
	/// renders at depth 1, so the model is drawn over the picture. Its FOV, position and Euler
	/// rotation come from the saved data, the last two from the JSON keys camPosition and
	/// camRotation.
	/// </summary>
	private void FreezeDataCallback(FreezeData freezeData)
	{
        //Create Empty game object an set camera
        GameObject freezeCam = Instantiate(freezeCameraPrefab);
		freezeCam.GetComponent<FreezeCamera>().Init(freezeData.Picture);

        GameObject camera = GameObject.Find("3DCamera");

        Camera cameraRef = camera.GetComponent<Camera>();
        cameraRef.clearFlags = CameraClearFlags.Depth;
        cameraRef.depth = 1;

		float num = freezeData.GetFOV();
		Debug.Log(num);
		cameraRef.fieldOfView = num;
        
        Vector3 camPosition = Helper.ConvertJsonKeyToVector3(freezeData.Json, "camPosition");
        camera.transform.position = camPosition;
		
		Vector3 camRotation = Helper.ConvertJsonKeyToVector3(freezeData.Json, "camRotation");
		camera.transform.rotation = Quaternion.Euler(camRotation);
	}

	public void SetRealView()
	{
		uiView.SetRealView();

		if( freezeView != null )
		{
			// Re-arms the callback so the next share also feeds the freeze view.
			freezeModeCallback = freezeView.FreezeViewCallback;
		}
	}

	public void SetMessage(string message)
	{
		uiView.SetMessage(message);
	}
	
	public bool IsLightOn
	{
		get
		{ 
			if( lightProvider == null )
				return false;
			return lightProvider.IsLightOn; 
		}
	}

	void HandleProductReady(object sender, ConfigEventArg cea)
	{
		Ar arObject = cea.arObject;
		Info infoObject = cea.infoObject;

		string lightMode = arObject.mode;
		// "two_state".Equals(null) is false, so a missing mode means no light.
		hasLight = "two_state".Equals(lightMode);

        uiView.SetColorButton(true);

		if( titleText != null )
			titleText.HandleOnProductDataReady(infoObject);
		if( loadingBar != null )
			loadingBar.HandleOnProductDataReady(arObject);
	}

    public void ResetTransformButtonAction()
    {
        // Subscribers receive null event args.
        OnResetTransform(this, null);
		uiView.ResetTransformButtonAction();
    }

    public void CloseArTutorial()
    {
        uiView.CloseArTutorial();
    }

    private void OnScreenshotDone(Texture2D texture)
    {
		if( freezeView != null )
		{
        	freezeView.SaveData(FreezeView.FreezeSaving.Local);
		}

		// Shows the UI again after SetSharing hid it for the capture.
		Helper.SetActiveWithCheck(gameObject, true, null);

		uiView.ScreenshotDone(texture);
    }

	public void SetFromAppConfig(ConfigSettings config)
	{
		Features f = config.features;
        // The reset button is shown only with dynamic markers.
        bool showResetButton = f.useDynamicMarker;

		Sharing.SetSharingMessage (config.labels.socialSharing);
		
        uiView.SetFromConfig(showResetButton);

		uiCorner.Init();

        //Startup option freeze mode
        bool freezeMode = f.freezemode;
        // With freeze mode off, the freeze button is destroyed and freezeView stays null, so every
        // freeze path either returns early or skips its freeze step.
        if (freezeMode)
        {
            freezeView = new FreezeView(false);
        }
        else
        {
            DestroyImmediate(freezeBtn);
        }
	}

	public void RegisterMovementEvent(IMovementEventHandle handle)
	{
		if( movementStartedHandler == null )
		{
			// Any movement start on any registered handle reveals the reset button.
			movementStartedHandler = delegate 
			{
				Helper.SetActiveWithCheck(resetTransformBtn, true);
			};
		}
		handle.OnMovementStarted += movementStartedHandler;
	}

	public void UnregisterMovementEvent(IMovementEventHandle handle)
	{
		handle.OnMovementStarted -= movementStartedHandler;
	}

	public void OnRotation(bool value)
	{
		//Dismiss rotation on finish
		if( isModelReady )
		{
			Helper.SetActiveWithCheck(scanBtn, value);
		}
	}

	private void HandleOnGyroReady(bool value)
	{
		// Does nothing when the button already has the requested state.
		if( scanBtn.activeSelf != value )
		{
			if( isModelReady )
			{
				Helper.SetActiveWithCheck(scanBtn, value);
			}
		}
	}
	
	/// <summary>
	/// Blocks a second share while one is running. The completion callback clears the flag and
	/// shows the model container again, since it is hidden during the share.
	/// </summary>
	bool isSharing;
	public void SendShareMessage()
	{
		if( isSharing )
			return;
		isSharing = true;
		GameObject productObject = AppController.Instance.ProductGameObject;
		GameObject arModel = productObject.transform.Find("Container").gameObject;
		Helper.SetActiveWithCheck(arModel, false);

		Sharing.SharePicture(productObject.name, prodId, () => { isSharing = false; Helper.SetActiveWithCheck(arModel, true); });
	}

	public void HandleOnOrientationChange()
	{
		Debug.Log("Changing orientation");
	}

	public void HandleOnFreezeModeFail()
	{
		// Shows the freeze issue object; nothing in this class hides it again.
		Helper.SetActiveWithCheck(freezeIssue, true);
	}
}
