/*
 * Coordinates the color, light, help and freeze buttons, the loading text and the button panel as
 * downloads, tracking and app state change. Init subscribes to the download controller's
 * model-ready and product-data events, which OnDestroy unsubscribes, and initializes the color,
 * light and freeze buttons. Init must therefore run before those events fire. An isTracking flag
 * set by the tracking handlers decides whether the controls show when a model becomes ready.
 * freezeBtn may be unassigned, so every use of it is null-checked.
 */
using UnityEngine;

public class CentralButtonController : MonoBehaviour
{
    [SerializeField]
    ColorButton colorBtn;
    [SerializeField]
    LightButton lightBtn;
    [SerializeField]
    GameObject loadingText;
    [SerializeField]
    ButtonPanel btnPanel;
    [SerializeField]
    HelpButton helpBtn;
    [SerializeField]
    FreezeButton freezeBtn;

    DownloadController dlManager;
    bool isTracking;

    public void Init(DownloadController newDlManager)
    {
        dlManager = newDlManager;

        if (dlManager != null)
        {
            dlManager.OnModelReady += HandleOnModelReady;
            dlManager.OnProductDataEvent += HandleOnProductDataEvent;
        }
        colorBtn.Init();
        lightBtn.Init();

        if (freezeBtn != null)
        {
            freezeBtn.Init();
        }
    }

    void OnDestroy()
    {
        if (dlManager != null)
        {
            dlManager.OnModelReady -= HandleOnModelReady;
            dlManager.OnProductDataEvent -= HandleOnProductDataEvent;

            dlManager = null;
        }
    }

    /// <summary>
    /// On a new product request the loading text appears. The light, color and freeze buttons'
    /// objects are activated but switched off, and the help button is switched off too, until the
    /// model arrives.
    /// </summary>
    public void HandleOnProductRequest(WebViewController.View view)
    {
        Helper.SetActiveWithCheck(loadingText, true);
        Helper.SetActiveWithCheck(lightBtn.gameObject, true);
        lightBtn.SetButtonActive(false);
        Helper.SetActiveWithCheck(colorBtn.gameObject, true);
        colorBtn.SetButtonActive(false);
        helpBtn.SetButtonActive(false);
        if (freezeBtn != null)
        {
            Helper.SetActiveWithCheck(freezeBtn.gameObject, true);
            freezeBtn.SetButtonActive(false);
        }
    }

    public void SetShare()
    {
        colorBtn.SetButtonActive(false);
        lightBtn.SetButtonActive(false);
        if (freezeBtn != null)
        {
            freezeBtn.SetButtonActive(true);
        }
    }

    public void HandleOnPressTexture()
    {
        colorBtn.SetButtonSprite();
    }

    /// <summary>
    /// Product data passes the AR object to the light button and activates the help button's
    /// object; the freeze button's object is activated but switched off.
    /// </summary>
    void HandleOnProductDataEvent(object sender , ConfigEventArg obj)
    {
        lightBtn.HandleOnProductReady(obj.arObject);
        Helper.SetActiveWithCheck(helpBtn.gameObject, true);
        if (freezeBtn != null)
        {
            Helper.SetActiveWithCheck(freezeBtn.gameObject, true);            
            freezeBtn.SetButtonActive(false);
        }
    }

    public void HandleOnQuit()
    {
        lightBtn.HandleOnQuit();
        colorBtn.HandleOnQuit();
    }

    /// <summary>
    /// The controls show in 3D and freeze view whatever the tracking state; in other states they
    /// show only while a marker is tracked. SetButtonActive(true) applies only to buttons with
    /// showItem set, so the color button appears only when some model object has more than one
    /// texture set.
    /// </summary>
    void HandleOnModelReady(object sender, ModelReadyEventArg mrea)
    {
        Helper.SetActiveWithCheck(loadingText , false);

        colorBtn.HandleOnModelReady(mrea.dict);

        var currentState = Singleton<AppController>.Instance.CurrentState;

        if (currentState == AppStateMachine.AppState.Scene3D || currentState == AppStateMachine.AppState.FreezeView)
        {
            ShowUI(true);
        }
        else
        {
            if (isTracking)
            {
                ShowUI(true);
            }
            else
            {
                ShowUI(false);
            }
        }
    }

    public void HandleOnTrackingFound()
    {
        isTracking = true;
        if (DownloadController.ModelReady)
        {
            SetRealView();
        }
    }

    public void HandleOnTrackingLost()
    {
        isTracking = false;
        ShowUI(false);
    }

    public void SetScan()
    {
        colorBtn.SetButtonActive(false);
        lightBtn.SetButtonActive(false);
        btnPanel.gameObject.SetActive(true);
        btnPanel.SetAllOff();
        helpBtn.SetButtonActive(true);
        if (freezeBtn != null)
        {
            freezeBtn.SetButtonActive(false);
        }
    }

    public void SetRealView()
    {
        // Without a ready model nothing changes, so a tracking event that arrives before the
        // download finishes leaves the scan UI as it is.
        if (!DownloadController.ModelReady) { return; }
        colorBtn.SetButtonActive(true);
        lightBtn.SetButtonActive(true);
        btnPanel.SetRealView();
        helpBtn.SetButtonActive(false);
        if (freezeBtn != null)
        {
            freezeBtn.SetButtonActive(false);
        }
    }

    /// <summary>
    /// The whole panel is hidden whatever the value.
    /// </summary>
    public void ShowUI(bool value)
    {
        colorBtn.SetButtonActive(value);
        lightBtn.SetButtonActive(value);
        btnPanel.SetAllOff();
    }
}
