/*
 * Central singleton MonoBehaviour that starts the app after a connectivity check, connects the
 * controllers on its own object and on the UI object, and drives scene loads. Awake makes one web
 * request, and InitAppController runs only if it succeeds: it reads the Info resource, parses
 * debug launch parameters from PlayerPrefs, initializes the state machine, UI, download, swatch
 * and model controllers, and then starts Init. Init starts the config download in the initial
 * scene and sets up the recognition objects in the AR scene, and OnLevelWasLoaded runs it again
 * there. Parsed launch parameters take priority over the config URL and the data URL that
 * SetFromAppConfig receives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Vuforia;

/// <summary>
///     This is our master AppController which is the brain behind our JalroVex app.
/// </summary>
[DisallowMultipleComponent]
public class
    AppController
    :
        Singleton<AppController>,
        ISetFromConfig
{
    /// <summary>
    ///     Event that invokes when product has request.
    /// </summary>
    public event EventHandler<ProductRequestEventArg> OnProductRequest = (obj, prea) => { };

    #region Fields

    public const string
        InitialSceneName =
            "SDInitial"; // This is the initial scene that runs as the app launches and checks for network status etc.

    public const string ServerURL =
        "http://jalrovex.example/"
        ; // Base address used to build the config URL and relative data URLs.
    [SerializeField] private GameObject cloudRecoPrefab; // Cloud recognition prefab for our application.
    [SerializeField] private IssueMessage issueMessage;
    [SerializeField] private GameObject uiController;

    public const string TechSceneName = "SDTechScene"; // This is the main AR Scene with Vuforia initialization.
    public const string DiscoverSceneName = "SDDiscoverScene"; // The Discovery scene contains only the 2D front end.
    public const string StartSceneName = "SDStartScene"; // This is the webview2D before discovery with some hero shots.
    [SerializeField] private GameObject product; // Models are instantiated here as children.
    private TutorialScreen tutorialScreen;
    private AppStateMachine appStateMachine;
    private Web2App web2App;
    /// <summary>
    /// Set from the "cacheClean" PlayerPrefs flag in ParseLaunchParams; when true, unused cache
    /// items are disposed each time the app resumes.
    /// </summary>
    private bool cleanOldAsset;

    public bool useCloudReco; // Set from config.json from server.
    public bool scanMode;
    /// <summary>
    /// Filled only by ParseLaunchParams, so GetConfigURL and SetFromAppConfig need
    /// InitAppController to have run first.
    /// </summary>
    private Dictionary<string, string> launchParams;
    private NetworkController networkController;
    private WebViewController webViewController;

    /// <summary>
    ///     Is there an issue with the network connection?
    /// </summary>
    private bool connectionIssue;

    #endregion

    #region Properties

    public FreezeView FreezeViewObject
    {
        get { return UIControllerGameObject.GetComponent<UIController>().FreezeViewObject; }
    }

    /// <summary>
    /// Determines should dynamic marker be used.
    /// </summary>
    public bool UseDynamicMarker { get; private set; }


    /// <summary>
    ///     Gets or sets the product GameObject.
    /// </summary>
    /// <value>
    ///     The product.
    /// </value>
    public GameObject ProductGameObject
    {
        // Falls back to a lookup by the "Product" tag when the serialized field is null and caches
        // the result; Unity also treats a destroyed object as null, so the lookup runs again after
        // the object is gone.
        get
        {
            if (product == null) product = GameObject.FindGameObjectWithTag("Product");
            return product;
        }
    }

    public GameObject UIControllerGameObject
    {
        get
        {
            // Same lazy lookup, by the object name "EdgeUI".
            if (uiController == null) uiController = GameObject.Find("EdgeUI");
            return uiController;
        }
    }

    public bool HasTutorialScreen
    {
        get
        {
            if (tutorialScreen == null) tutorialScreen = FindObjectOfType<TutorialScreen>();
            // Reports false when no TutorialScreen exists in the scene.
            return tutorialScreen != null ? tutorialScreen.HasTutorialScreen : false;
        }
    }

    public AppStateMachine.AppState CurrentState
    {
        get
        {
            if (appStateMachine == null) appStateMachine = GetComponent<AppStateMachine>();
            // Returns None when this object has no AppStateMachine component.
            return appStateMachine != null ? appStateMachine.CurrentAppState : AppStateMachine.AppState.None;
        }
    }

    public WebViewController WebView { get; set; }
    public Web2App Web2AppRef
    {
        get { return web2App; }
    }

    public string ApplicationName { get; private set; }
    public string ApplicationVersion { get; private set; }
    public string LayoutURL { get; private set; }
    public GameObject arCamera { get; set; }

    #endregion

    #region Built-in Methods


    void Awake()
    {
        // Web2App is created before the connectivity check, so OnApplicationPause can use it even
        // if initialization never completes.
        web2App = new Web2App(this, GetComponent<WebViewController>());
        gameObject.GetComponent<UIDeviceSelector>().Init();
        // InitAppController is passed as the continuation and runs only after a successful
        // request.
        StartCoroutine(CheckOnlineConnection(InitAppController));
    }

    private void InitAppController()
    {
        // the first part of init, it is splitted because of our network conectivity check
        var fbInit = false;
        // Reads app name and version first because ParseLaunchParams, GetConfigURL and the config
        // download depend on them.
        LoadInfoFile(ref fbInit);
        ParseLaunchParams();
        appStateMachine = GetComponent<AppStateMachine>();
        appStateMachine.Initialize();
        networkController = GetComponent<NetworkController>();
        webViewController = GetComponent<WebViewController>();
        // Re-raised through this controller's own OnProductRequest event.
        webViewController.OnProductRequest += HandleOnProductRequest;
        var ui = UIControllerGameObject.GetComponent<UIController>();
        var downloadController = GetComponent<DownloadController>();
        // The download controller is optional; the UI still gets initialized with a null reference
        // when it is absent.
        if (downloadController != null)
            downloadController.Initialize(this, ui);
        ui.Initialize(this, downloadController);
        UIControllerGameObject.GetComponent<SwatchController>().Initialize(this);
        ProductGameObject.GetComponent<ModelController>().Initialize(this, UIControllerGameObject);
        Analytics.Init(webViewController, appStateMachine);
        StartCoroutine(Init(fbInit));
    }

    void OnLevelWasLoaded()
    {
        Screen.orientation = ScreenOrientation.Portrait;
        // Only the AR scene needs the camera reference and the recognition setup that Init
        // performs.
        if (Application.loadedLevelName == TechSceneName)
        {
            arCamera = GameObject.Find("ARCamera");
            StartCoroutine(Init(false));
        }
    }

    void OnApplicationPause(bool isPaused)
    {
        // Null until InitAppController runs, so pause events during or after a failed connectivity
        // check are ignored.
        if (appStateMachine == null)
        {
            return;
        }

        var currentAppState = appStateMachine.CurrentAppState;
        if (currentAppState == AppStateMachine.AppState.Sharing)
        {
            Debug.Log("Back to app from Sharing");
        }
        else
        {
            // Only a resume that does not return from Sharing cleans the cache and rechecks the
            // web-to-app launch.
            if (!isPaused)
            {
                if (cleanOldAsset)
                {
                    CacheManager.DisposeUnusedItems(this);
                }

                if (web2App != null)
                {
                    StartCoroutine(web2App.CheckWeb2AppAfterPause());
                }
            }
        }
    }

    void HandleOnProductRequest(object sender, ProductRequestEventArg prea)
    {
        // The GameObject's name is passed as the sender instead of the original sender.
        OnProductRequest.Invoke(name, prea);
    }

    #endregion

    #region Private Methods

    private IEnumerator Init(bool fbInit)
    {
        // Each frame, checks the flag that the connectivity coroutines write.
        while (connectionIssue)
        {
            yield return null;
        }

        // This is waiting for network connection
        yield return null;

        // Make sure that we do have a internet connection before we continue
        // Loading screen is shown until we get the content.
        if (Application.loadedLevelName == InitialSceneName)
        {
            // Loading our configuration and starting download of new assets
            StartCoroutine(networkController.InitDownloadRoutine(ApplicationVersion));
        }

        if (Application.loadedLevelName == TechSceneName)
        {
            // Either flag adds the cloud recognition prefab; otherwise any CloudRecognition object
            // already in the scene is removed.
            if (useCloudReco || scanMode)
            {
                Instantiate(cloudRecoPrefab);
            }
            else
            {
                Destroy(GameObject.Find("CloudRecognition"));
            }

            // Scan mode also removes the user-defined target objects.
            if (scanMode)
            {
                Destroy(GameObject.Find("UserDefinedTarget"));
                Destroy(GameObject.Find("UserDefinedTargetController"));
            }
        }
    }

    private void ParseLaunchParams()
    {
        // This is the debug presets
        if (PlayerPrefs.GetInt("cacheClear", 0) == 1)
        {
            CacheManager.DeleteAll();
        }

        launchParams = new Dictionary<string, string>();
        var launchParamsRaw = PlayerPrefs.GetString("launchParams");
        if (launchParamsRaw != string.Empty)
        {
            // Format is key=value pairs separated by semicolons, for example
            // "configURL=a;dataURL=b" gives two entries. A pair such as "a=b=c" splits into three
            // parts and is skipped, and "key=" is stored with an empty value. A repeated key makes
            // Dictionary.Add throw.
            var items = launchParamsRaw.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in items)
            {
                var keyvalue = item.Split('=');
                if (keyvalue.Length == 2)
                {
                    launchParams.Add(keyvalue[0], keyvalue[1]);
                }
            }
        }
        cleanOldAsset = PlayerPrefs.GetInt("cacheClean", 0) == 1;
        // End of debug presets
    }

    private void LoadInfoFile(ref bool fbInit)
    {
        var infoFile = Resources.Load("Info") as TextAsset;
        // "App Name" and "App Version" are read without a presence check, unlike "Facebook ID".
        var info = Helper.ParseInfoFile(infoFile.ToString());
        ApplicationName = info["App Name"];
        ApplicationVersion = info["App Version"];
        if (info.ContainsKey("Facebook ID"))
        {
            var fbId = info["Facebook ID"];
            if (!string.IsNullOrEmpty(fbId))
                fbInit = true;
        }
    }

    #endregion
    #region Public Methods

    public void LoadScene(string sceneName, WebViewController.View view = WebViewController.View.Start)
    {
        Debug.Log("LoadScene: " + sceneName + " " + view);
        StartCoroutine(LoadAsyncScene(sceneName, view));
    }

    private IEnumerator LoadAsyncScene(string sceneName, WebViewController.View view)
    {
        // Is call came from app?
        if (sceneName == DiscoverSceneName || sceneName == StartSceneName)
        {
            // A return from the AR scene to the 2D scenes clears the web-to-app launch flag.
            if (Application.loadedLevelName == TechSceneName)
            {
                web2App.LaunchedByWeb2App = false;
            }
        }

        // Set the initial 3D view.
        if (view != WebViewController.View.Start)
        {
            // The entry state is stored before the load starts so the new scene can read it. For
            // example, AugReal maps to TutorialAR, which becomes ScanAR when no tutorial screen
            // exists; Start leaves the entry view untouched.
            var appState = (IAppState)GetComponent(typeof(IAppState));
            var state = AppStateMachine.AppState.None;

            switch (view)
            {
                case WebViewController.View.ThreeD:
                    state = AppStateMachine.AppState.Scene3D;
                    break;
                case WebViewController.View.AugReal:
                    state = AppStateMachine.AppState.TutorialAR;
                    break;
                case WebViewController.View.Freeze:
                    state = AppStateMachine.AppState.FreezeView;
                    break;
            }
            if (state == AppStateMachine.AppState.TutorialAR && !HasTutorialScreen)
            {
                state = AppStateMachine.AppState.ScanAR;
            }
            appState.SetEntryView = state;
        }

        yield return Application.LoadLevelAsync(sceneName);
        // Cleared only after the asynchronous load has finished.
        webViewController.CallSentinel = false;
    }

    public string GetConfigURL()
    {
        Func<string> build = () =>
        {
            var configURL = new StringBuilder(ServerURL);
            configURL.Append("v2/live/");
            configURL.Append(ApplicationName);
            configURL.Append("/");
            configURL.Append(ApplicationVersion);
            configURL.Append("/config.json.gz");
            return configURL.ToString();
        };
        // A "configURL" launch parameter replaces the built address. Otherwise, with name "App"
        // and version "1.2", the result is ServerURL followed by "v2/live/App/1.2/config.json.gz".
        return launchParams.ContainsKey("configURL") ? launchParams["configURL"] : build();
    }

    public void NetworkError(bool value)
    {
        // A false value does nothing; it does not clear an earlier message.
        if (value)
        {
            issueMessage.SetIssueMessage("Network issue");
        }
    }

    private IEnumerator CheckOnlineConnection(Action action)
    {
        var www = new WWW("http://www.google.com");
        yield return www;
        // Any request error counts as a connection issue. The alert is shown through a UniWebView
        // added to this object, and the coroutine ends without calling the continuation.
        connectionIssue = www.error != null;
        if (connectionIssue)
        {
            var uwv = gameObject.AddComponent<UniWebView>();
            uwv.EvaluatingJavaScript("window.alert(\"Jalrovex requires a network connection.\")");
            www.Dispose();
            yield break;
        }

        www.Dispose();
        action();
    }

    //This debug code shows warning message to user if app couldn't reach google.com
    private IEnumerator CheckOnlineConnectivity()
    {
        // Because timeCount starts negative, the first check runs at once and later checks run
        // every 10 seconds. Each failed check adds another UniWebView component, and the loop
        // never ends.
        var timer = 10.0f;
        var timeCount = -1.0f;
        while (true)
        {
            while (timeCount > 0.0f)
            {
                timeCount -= Time.deltaTime;
                yield return null;
            }
            var www = new WWW("http://www.google.com");
            yield return www;
            connectionIssue = www.error != null;
            if (connectionIssue)
            {
                var uwv = gameObject.AddComponent<UniWebView>();
                uwv.EvaluatingJavaScript("window.alert(\"Jalrovex requires a network connection.\")");
            }
            www.Dispose();
            timeCount = timer;
        }
    }

    public void ResetApp()
    {
        // Objects are collected before the load call so the list holds the objects that exist in
        // the current scene, and each is then destroyed immediately.
        var gameObjs = FindObjectsOfType<GameObject>();
        Application.LoadLevel(InitialSceneName);
        foreach (var obj in gameObjs)
        {
            DestroyImmediate(obj);
        }
    }

    public string GetDataURL()
    {
        // Any value starting with "http", including https, is returned unchanged. A relative value
        // such as "data/layout.json" is appended to ServerURL.
        return LayoutURL.StartsWith("http") ? LayoutURL : ServerURL + LayoutURL;
    }

    public void SetFromAppConfig(ConfigSettings config)
    {
        LayoutURL = config.dataURL;
        var features = config.features;
        useCloudReco = features.useCloudReco;
        UseDynamicMarker = features.useDynamicMarker;
        // Overwrite launch parameters
        if (launchParams.ContainsKey("dataURL"))
        {
            var url = launchParams["dataURL"].ToString();
            if (url != null)
                LayoutURL = url;
        }
    }

    public bool GetFreezeStorage()
    {
        var ui = uiController.GetComponent<UIController>();
        return ui.GetFreezeStorage();
    }

    #endregion


}
