using System.Collections;
using UnityEngine;

/// <summary>
/// The app opened from a web link: the catalogue opens at the link's page or state
/// </summary>
public class Web2App
{
    private AppController controller;
    private WebViewController webViewController;
    private string link;

    /// <summary>
    /// Set when a link opened the catalogue, cleared when leaving the product scene for it
    /// </summary>
    public bool LaunchedByWeb2App { get; set; }

    public Web2App(AppController controller, WebViewController webViewController)
    {
        this.controller = controller;
        this.webViewController = webViewController;
    }

    public bool LaunchedFromWeb2App()
    {
        if (link == null)
        {
            link = NativeBridge.web2app_link();
        }
        return !string.IsNullOrEmpty(link);
    }

    public void ApplyWeb2AppLaunch()
    {
        if (!LaunchedFromWeb2App())
        {
            return;
        }
        Debug.Log("Web2App link " + link);

        int hash = link.IndexOf('#');
        UniWebView view = webViewController.GetComponent<UniWebView>();
        if (view == null)
        {
            // the catalogue opens at the link when the discover scene loads
            if (hash >= 0)
            {
                webViewController.SetWebState(link.Substring(hash + 1));
            }
            else
            {
                webViewController.SetChangeURL(link);
            }
        }
        else
        {
            // the catalogue is already loaded: it goes to the link now
            string url = view.url;
            if (hash >= 0 && url != null)
            {
                int urlHash = url.IndexOf('#');
                url = (urlHash >= 0 ? url.Substring(0, urlHash) : url) + link.Substring(hash);
            }
            else
            {
                url = link;
            }
            view.url = url;
            view.Load();
        }

        link = null;
        if (Application.loadedLevelName == AppController.TechSceneName)
        {
            // leaving the product goes through the state machine, as the back button does
            controller.GetComponent<AppStateMachine>().SetState(AppStateMachine.AppState.Discover, true);
        }
        else
        {
            controller.LoadScene(AppController.DiscoverSceneName, WebViewController.View.None);
        }
        // set after the switch: leaving the product scene clears it
        LaunchedByWeb2App = true;
    }

    /// <summary>
    /// Applies a link that arrived while the app was paused
    /// </summary>
    public IEnumerator CheckWeb2AppAfterPause()
    {
        yield return null;

        // the start applies its own link once the config is read
        if (Application.loadedLevelName == AppController.InitialSceneName)
        {
            yield break;
        }

        if (LaunchedFromWeb2App())
        {
            ApplyWeb2AppLaunch();
        }
    }
}
