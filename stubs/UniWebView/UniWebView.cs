// Stand-in for the UniWebView plug-in's web view component: loads its page over HTTP (through http_proxy) and prints what it shows and evaluates.
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);

    public event ReceivedMessageDelegate OnReceivedMessage;
    public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;

    public string url;
    public UniWebViewEdgeInsets insets;
    public bool bouncesEnable;

    internal bool shown;
    private WWW mPage;
    private string mPageUrl;

    public string currentUrl
    {
        get { return mPageUrl; }
    }

    public void SetShowSpinnerWhenLoading(bool show)
    {
    }

    public void Load()
    {
        Debug.Log("[webview] load " + url);
        mPageUrl = url;
        mPage = new WWW(url.Split('#')[0]);
    }

    public void Show()
    {
        Debug.Log("[webview] show");
        shown = true;
    }

    public void Hide()
    {
        Debug.Log("[webview] hide");
        shown = false;
    }

    public void CleanCache()
    {
    }

    /// <summary> The page's bridge answers window.WebViewJsBridge._fetchQueue() with its queued actions (a JSON array). </summary>
    public void EvaluatingJavaScript(string javaScript)
    {
        Debug.Log("[webview] eval " + javaScript);
        // Only the bridge's fetch-queue call gets an answer here, from UniWebViewHost; any other
        // script runs nowhere and finishes with an empty string, where the plug-in evaluates it in
        // the page.
        string result = javaScript == "window.WebViewJsBridge._fetchQueue()" ? UniWebViewHost.FetchQueue() : "";
        if (OnEvalJavaScriptFinished != null)
        {
            OnEvalJavaScriptFinished(this, result);
        }
    }

    internal void ReceiveMessage(UniWebViewMessage message)
    {
        if (OnReceivedMessage != null)
        {
            OnReceivedMessage(this, message);
        }
    }

    void Update()
    {
        if (mPage == null || !mPage.isDone)
        {
            return;
        }
        if (mPage.error == null)
        {
            Debug.Log("[webview] loaded " + mPageUrl + " (" + mPage.bytes.Length + " bytes)");
        }
        else
        {
            Debug.Log("[webview] load failed " + mPageUrl + ": " + mPage.error);
        }
        mPage.Dispose();
        mPage = null;
    }
}
