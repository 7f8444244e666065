/*
 * Hosts the in-app web page in a UniWebView and turns requests from that page into scene changes,
 * product events, external links and shares. Scene loads drive it: the discover scene opens the
 * view (or the Windows editor panel), and the tech scene hides it. The page signals by messages; a
 * fetch message makes the controller evaluate the page's queue script, whose JSON result is parsed
 * and each action dispatched through HandleCallBackAction. Product actions raise OnProductRequest,
 * then load the AR tech scene. A pending URL or fragment state is applied the next time the view
 * is created.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using MiniJSON;

[DisallowMultipleComponent]
public class WebViewController : MonoBehaviour
{
    /// <summary>
    /// Which presentation a product request asks for; it travels in ProductRequestEventArg and to
    /// AppController.LoadScene.
    /// </summary>
    public enum View { None, ThreeD, AugReal, Freeze, Start }

    private enum SceneType { None, Start, Discover, AR }

    private enum WebViewState { Closed, Opening, Open, Closing, Hidden }

    /// <summary>
    /// This code only moves between Closed (the default) and Open; OpenWebView acts only from
    /// Closed, and CloseWebView only from Open.
    /// </summary>
    private WebViewState currentWebViewState;



    /// <summary>
    /// Raised when a freeze view is requested but GetFreezeStorage reports no storage, after the
    /// request has already fallen back to AR.
    /// </summary>
    public UnityEngine.Events.UnityEvent OnFreezeModeFail;

    /// <summary>
    /// Blocks repeated product requests: each view action returns early once it is true, and this
    /// class never sets it back to false.
    /// </summary>
    public bool CallSentinel { get; set; }

    /// <summary>
    /// Starts with an empty handler so ViewProduct can invoke it without a null check.
    /// </summary>
    public event EventHandler<ProductRequestEventArg> OnProductRequest = (obj, prea) => { };

    /// <summary>
    /// One-shot URL that replaces the caller's URL on the next fresh load; cleared once used and by
    /// SetWebState.
    /// </summary>
    private string changedURL;
    /// <summary>
    /// One-shot fragment appended after '#' on the next fresh load; cleared once used and by
    /// SetChangeURL.
    /// </summary>
    private string webState;

    private UniWebView webView;
    [SerializeField]
    private GameObject winEditorPanel;
    /// <summary>
    /// Set once the page reports it is ready; after that, reopening a hidden view re-subscribes and
    /// shows it at once instead of waiting for the page.
    /// </summary>
    private bool initialized;

    void Awake()
    {
        Singleton<AppController>.Instance.WebView = this;
    }

    void OnLevelWasLoaded()
    {
        switch (Application.loadedLevelName)
        {
            // In the Windows editor a substitute panel is used, with ViewProduct as its callback;
            // on other platforms the real web view opens.
            case "SDDiscoverScene":
                if (Application.platform == RuntimePlatform.WindowsEditor)
                    WinEditorPlatform.LoadDiscoverSceneWinEditor(winEditorPanel, ViewProduct);
                else
                    LoadDiscoverSceneMacEditor();
                string url = Singleton<AppController>.Instance.GetDataURL();
                if (url.EndsWith("/"))
                {
                    url = url + "index.html";
                }
                break;

            case "SDTechScene":
                // Hides the page while the AR tech scene is shown; the UniWebView component is
                // kept for reuse.
                CloseWebView();
                break;
        }
    }

    void LoadDiscoverSceneMacEditor()
    {

        var insets = new UniWebViewEdgeInsets(0,0,0,0);

        // An absolute layout URL is used as is; a relative one is joined to the content base and
        // given index.html, so "shop/" becomes the base plus "shop/index.html".
        if (Singleton<AppController>.Instance.LayoutURL.StartsWith("http"))
        {
            OpenWebView(Singleton<AppController>.Instance.LayoutURL, insets);
        }
        else
        {
            OpenWebView("http://content.example/" + Singleton<AppController>.Instance.LayoutURL + "index.html", insets);
        }
    }

    public void OpenWebView(string url, UniWebViewEdgeInsets insets)
    {
        // Only a closed view opens; calls made while it is Open are ignored.
        if (currentWebViewState == WebViewState.Closed)
        {
            // The component survives CloseWebView, so after the first open this finds it and skips
            // the setup and reload below, and the page keeps its loaded state.
            webView = GetComponent<UniWebView>();
            if (webView == null)
            {
                webView = gameObject.AddComponent<UniWebView>();
                webView.SetShowSpinnerWhenLoading(false);
                webView.bouncesEnable = true;
                // Handlers are attached here only when the component is created; reopenings attach
                // them in the initialized block below, because CloseWebView detaches them.
                webView.OnReceivedMessage += OnReceivedMessage;
                webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
                webView.insets = insets;

                // A pending changed URL wins over the caller's URL and is consumed.
                if (changedURL != null)
                {
                    url = changedURL;
                    Debug.Log("calling web with changedURL " + changedURL);
                    changedURL = null;
                }
                // Stored web state becomes the fragment unless the URL already has one, e.g.
                // "index.html" with state "menu2" loads "index.html#menu2"; the state is cleared
                // only when applied.
                if (webState != null && !url.Contains("#"))
                {
                    webView.url = url + "#" + webState;
                    webState = null;
                }
                else
                {
                    webView.url = url;
                }

                Debug.Log("calling web with " + webView.url);
                // The view is loaded but not shown; Show happens when the page reports html_ready
                // or webviewopened.
                webView.Load();

            }
            // Marked Open right away, before the page confirms, so a second call cannot create or
            // load the view again.
            currentWebViewState = WebViewState.Open;

            // Only for a page that has already reported ready: reattach the handlers and show it
            // without reloading.
            if (initialized)
            {
                webView.OnReceivedMessage += OnReceivedMessage;
                webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
                webView.Show();
                
            }
        }
    }

    /// <summary>
    /// Two payload shapes are accepted. One carries a "v2" key, must also carry "action", and may
    /// carry "id". The older shape is keyed only by "action" and has its own action names. Unknown
    /// v2 actions are logged, while unknown older actions are ignored without a log.
    /// </summary>
    private void HandleCallBackAction(Dictionary<string, object> callbackDict)
    {
        if (callbackDict.ContainsKey("v2"))
        {
            string action = callbackDict["action"].ToString();
            Debug.Log("action:: sending: " + action);
            string id = null;
            if (callbackDict.ContainsKey("id"))
            {
                id = callbackDict["id"].ToString();
            }
            switch (action)
            {
                // The first product request wins: it sets CallSentinel, so later view actions
                // return early.
                case "view_ar":
                    if (CallSentinel) { return; }
                    CallSentinel = true;
                    ViewProduct(id, View.AugReal);
                    break;
                case "view_3d":
                    if (CallSentinel) { return; }
                    CallSentinel = true;
                    ViewProduct(id, View.ThreeD);
                    break;

                case "view_freeze":
                    if (CallSentinel) { return; }
                    Debug.Log(id + " in Freeze");
                    // Freeze needs storage; without it the product opens in AR instead, and
                    // OnFreezeModeFail tells listeners that the freeze view was replaced.
                    bool storageAvailaible = Singleton<AppController>.Instance.GetFreezeStorage();

                    if (storageAvailaible)
                    {
                        CallSentinel = true;
                        ViewProduct(id, View.Freeze);
                    }
                    else
                    {
                        CallSentinel = true;
                        ViewProduct(id, View.AugReal);
                        OnFreezeModeFail.Invoke();
                    }
                    break;

                case "viewing_product":
                    Debug.Log("html viewing product " + callbackDict["id"].ToString());
                    break;

                case "stopped_viewing_product":
                    Debug.Log("html stopped viewing product " + callbackDict["id"].ToString());
                    break;

                // Scan mode with cloud recognition goes to the tech scene with View.None, so no
                // product is requested.
                case "scan":
                    //Going to Scan Mode
                    Singleton<AppController>.Instance.useCloudReco = true;
                    Singleton<AppController>.Instance.scanMode = true;

                    ActivateAction(SceneType.AR, View.None);
                    break;

                case "html_ready":
                    // The page is ready: show it and remember that, so later reopenings show it at
                    // once.
                    initialized = true;
                    webView.Show();
                    break;

                case "openExternalWeb":
                    var url = callbackDict["url"].ToString();
                    Debug.Log(url);
                    Application.OpenURL(url);
                    break;

                case "openNativeWeb":
                    Application.OpenURL(callbackDict["url"].ToString());
                    break;

                default:
                    Debug.Log("unknown action " + action);
                    break;
            }
        }
        else if (callbackDict.ContainsKey("action"))
        {
            string action = callbackDict["action"].ToString();
            Debug.Log(action);
            switch (action)
            {
                case "visualizeProduct":
                    if (CallSentinel) { return; }
                    CallSentinel = true;
                    Singleton<AppController>.Instance.scanMode = false;
                    // The product is a nested object whose id is read; parentMenu is saved as web
                    // state, so the next fresh load returns to that menu fragment.
                    if (callbackDict.ContainsKey("product"))
                    {
                        if (callbackDict.ContainsKey("parentMenu"))
                        {
                            SetWebState(callbackDict["parentMenu"].ToString());
                        }
                        var prod = callbackDict["product"] as Dictionary<string, object>;
                        string id = prod["id"].ToString();
                        ViewProduct(id);
                    }
                    break;

                case "openExternalWeb":
                    Debug.Log("openExternalWeb");
                    if (callbackDict.ContainsKey("url"))
                    {
                        Application.OpenURL(callbackDict["url"].ToString());
                    }
                    else
                    {
                        Debug.Log("No URL in callback dictionary");
                    }
                    break;

                case "openNativeWeb":
                    if (callbackDict.ContainsKey("url"))
                    {
                        Application.OpenURL(callbackDict["url"].ToString());
                    }
                    break;

                case "jalrovexScan":
                    //Going to Scan Mode
                    Singleton<AppController>.Instance.useCloudReco = true;
                    Singleton<AppController>.Instance.scanMode = true;

                    ActivateAction(SceneType.AR, View.None);
                    break;

                // Missing keys are passed as null to the native share call; the third and fifth
                // arguments are always null here.
                case "share":
                    string message = callbackDict.ContainsKey("message") ? callbackDict["message"].ToString() : null;
                    string url = callbackDict.ContainsKey("url") ? callbackDict["url"].ToString() : null;
                    string image = callbackDict.ContainsKey("image") ? callbackDict["image"].ToString() : null;
                    NativeBridge.share(message, url, null, image, null);
                    break;

                case "html_ready":
                    initialized = true;
                    webView.Show();
                    break;
            }
        }
    }

    void ViewProduct(string id, View view = View.None)
    {
        // The event fires before the scene load, so listeners learn the id and view first.
        OnProductRequest(this, new ProductRequestEventArg(id, view));
        ActivateAction(SceneType.AR, view);
    }

    /// <summary>
    /// Loads the target scene only when it is not already current, so a product request from inside
    /// the tech scene raises the event without reloading. Only the AR case passes the view on;
    /// leaving for Discover also turns scan mode off.
    /// </summary>
    void ActivateAction(SceneType sceneType, View view)
    {
        switch (sceneType)
        {
            case SceneType.AR:
                if (Application.loadedLevelName != AppController.TechSceneName)
                {
                    Singleton<AppController>.Instance.LoadScene("SDTechScene", view);
                }
                break;
            case SceneType.Discover:
                if (Application.loadedLevelName != AppController.DiscoverSceneName)
                {
                    Singleton<AppController>.Instance.LoadScene("SDDiscoverScene", View.None);
                    Singleton<AppController>.Instance.scanMode = false;
                }
                break;
            case SceneType.Start:
                if (Application.loadedLevelName != AppController.StartSceneName)
                {
                    Singleton<AppController>.Instance.LoadScene("SDStartScene", View.None);
                }
                break;
        }
    }

    public void EvaluatingJS(string result)
    {
        // Ignores a null script or a view that was never created.
        if (result == null || webView == null) { return; }
        Debug.Log("Evaluating : " + result);
        webView.EvaluatingJavaScript(result);
    }

    void OnLoadBegin(UniWebView webView, string url)
    {
        // Remembers the page's current URL as the changed URL, so the next fresh load resumes
        // there.
        changedURL = webView.currentUrl;
    }

    public void CloseWebView()
    {
        if (webView == null)
        {
            return;
        }

        // Only an open view is closed: its cache is cleared, its handlers are detached so a hidden
        // page cannot trigger actions, and it is hidden rather than destroyed.
        if (currentWebViewState == WebViewState.Open)
        {
            webView.CleanCache();
            webView.OnReceivedMessage -= OnReceivedMessage;
            webView.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
            webView.Hide();
            currentWebViewState = WebViewState.Closed;
        }
    }

    /// <summary>
    /// Receives the page's queued actions as JSON, either one object or an array of objects. Each
    /// object is dispatched in order, and array entries that are not objects are skipped, so
    /// [{"action":"share"}, 5] handles only the share. Text that parses to neither yields nothing.
    /// </summary>
    void OnEvalJavaScriptFinished(UniWebView webView, string result)
    {
        if (string.IsNullOrEmpty(result) || this.webView == null)
        {
            return;
        }

        if (result.Length > 0)
        {
            var resultDict = Json.Deserialize(result) as Dictionary<string, object>;

            if (resultDict != null)
            {
                HandleCallBackAction(resultDict);
            }
            else
            {
                // The text is not an object, so it is parsed again as an array.
                var results = Json.Deserialize(result) as IList;
                if (results == null)
                {
                    return;
                }
                foreach (object resultDic in results)
                {
                    if (resultDic is Dictionary<string, object>)
                    {
                        HandleCallBackAction((Dictionary<string, object>)resultDic);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Messages from the page are routed by path; other paths are ignored.
    /// </summary>
    void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        if (message.path == null)
        {
            return;
        }

        if (message.path.Equals("close"))
        {
            CloseWebView();
        }
        else if (message.path.Equals("webviewopened"))
        {
            // The page has opened: mark it ready, show it, record Open, and call the page's _inapp
            // bridge function.
            initialized = true;
            webView.Show();

            currentWebViewState = WebViewState.Open;
            webView.EvaluatingJavaScript("window.WebViewJsBridge._inapp()");
        }
        else if (message.path.Equals("fetch_queue_message"))
        {
            // Asks the page for its queued actions; the answer arrives through
            // OnEvalJavaScriptFinished.
            webView.EvaluatingJavaScript("window.WebViewJsBridge._fetchQueue()");
        }
    }

    /// <summary>
    /// Each setter clears the other value, so the later of SetWebState and SetChangeURL decides how
    /// the next fresh load is steered.
    /// </summary>
    public void SetWebState(string webState)
    {
        this.webState = webState;
        changedURL = null;
    }

    public void SetChangeURL(string changeURL) {
        this.changedURL = changeURL;
        webState = null;
    }
}
