/*
 * Shows and hides a swatch panel through the CanvasGroup on the child named SwatchesObject.
 * Texture presses from the swatch creator and taps from the UI controller only set a request flag.
 * Update consumes that flag on the next frame, flips the visible state and raises OnUISwitch.
 * Download completion disables the creator's layout groups, and losing tracking hides the panel.
 * Quitting destroys the generated swatches and resets the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vuforia;

public class SwatchController : MonoBehaviour, ISwatch, ITrackingEventListener
{
    /// <summary>
    /// Starts with an empty handler so it can be raised without a null check.
    /// </summary>
    public event EventHandler<PredicateEventArg> OnUISwitch = (object obj, PredicateEventArg value) => { return; };

    [SerializeField]
    private Transform swatchProductObject = null;

    /// <summary>
    /// Set by the tap and texture-press handlers; several requests before the next Update collapse
    /// into a single toggle.
    /// </summary>
    private bool tapRequest;

    public UnityEngine.Events.UnityEvent OnPressTexture;
    private bool isUIOn = false;

    private GameObject swatchesObject;
    private CanvasGroup cg;

    private ITrackingEvent trackingEvent;

    private DownloadController dlCtrl;
    private UIController uiCtrl;
    private SwatchCreator swatchCreator;

    public void Initialize(AppController controller)
    {
        swatchCreator = GetComponent<SwatchCreator>();
        if (swatchCreator != null)
        {
            swatchCreator.Initialize(controller);
            swatchCreator.OnPressTexture += HandleOnPressTexture;
        }

        swatchesObject = transform.Find("SwatchesObject").gameObject;
        if (swatchesObject != null)
        {
            cg = swatchesObject.GetComponent<CanvasGroup>();
        }

        if (controller.gameObject != null)
        {
            dlCtrl = controller.GetComponent<DownloadController>();
            if (dlCtrl != null)
            {
                dlCtrl.OnDownloadComplete += HandleOnDownloadComplete;
            }

        }

        uiCtrl = gameObject.GetComponent<UIController>();
        if (uiCtrl != null)
        {
            uiCtrl.OnTapUIController += HandleOnTapUIController;
        }

        // The panel starts hidden while isUIOn is false, so the first toggle shows it.
        cg.alpha = 0f;
    }

    void OnLevelWasLoaded()
    {
        cg.alpha = 0f;
        isUIOn = false;
        cg.interactable = tapRequest = isUIOn;
        cg.blocksRaycasts = isUIOn;
    }

    void Update()
    {
        if (this.tapRequest)
        {
            this.tapRequest = false;
            // isUIOn alone decides the new state, so a toggle after tracking loss flips the
            // remembered state, not what is currently shown.
            this.isUIOn = !this.isUIOn;

            this.cg.alpha = this.isUIOn ? 1f : 0f;
            this.cg.interactable = this.cg.blocksRaycasts = this.isUIOn;

            this.OnUISwitch(this, new PredicateEventArg(this.isUIOn));
        }
    }

    void OnDestroy()
    {
        if (trackingEvent != null)
        {
            trackingEvent.OnTrackingLost -= HandleOnTrackingLost;
            trackingEvent = null;
        }

        if (uiCtrl != null)
        {
            uiCtrl.OnTapUIController -= HandleOnTapUIController;
            uiCtrl = null;
        }

        if (swatchCreator != null)
        {
            swatchCreator.OnPressTexture -= HandleOnPressTexture;
            swatchCreator = null;
        }

        if (dlCtrl != null)
        {
            dlCtrl.OnDownloadComplete -= HandleOnDownloadComplete;
            dlCtrl = null;
        }
    }


    private void HandleOnDownloadComplete()
    {
        List<HorizontalOrVerticalLayoutGroup> horVertLayoutGroupList = swatchCreator.HorVertLayoutGroupList;
        foreach (HorizontalOrVerticalLayoutGroup item in horVertLayoutGroupList)
        {
            // A disabled layout group stops arranging its children, so the swatches keep their
            // current positions.
            item.enabled = false;
        }
    }

    private void HandleOnPressTexture(TextureStorage obj)
    {
        tapRequest = true;
        OnPressTexture.Invoke();
    }

    public void HandleOnQuit()
    {
        // cleaning ScrollView/Content
        foreach (Transform child in swatchProductObject)
        {
            GameObject.Destroy(child.gameObject);
        }

        ResetSwatch(this);
        // Re-enables the vertical layout so the next set of swatches is arranged again.
        swatchProductObject.GetComponent<VerticalLayoutGroup>().enabled = true;
    }

    private void HandleOnTapUIController(object sender, PredicateEventArg pea)
    {
        tapRequest = true;
    }

    public void RegisterTrackingEvent(ITrackingEvent handler)
    {
        trackingEvent = handler;
        trackingEvent.OnTrackingLost += HandleOnTrackingLost;
    }

    public void UnregisterTrackingEvent(ITrackingEvent handler)
    {
        // Removes the handler from the stored trackingEvent rather than from the handler passed
        // in.
        trackingEvent.OnTrackingLost -= HandleOnTrackingLost;
    }

    private void HandleOnTrackingLost()
    {
        // Hides the panel directly without changing isUIOn.
        SetSwatchesContainer(false);
    }

    private void SetSwatchesContainer(bool value)
    {
        if (this.cg == null)
        {
            return;
        }
        this.cg.alpha = value ? 1f : 0f;
        this.cg.interactable = this.cg.blocksRaycasts = value;
    }

    public void ResetSwatch(object o)
    {
        // Only the alpha and the flag are reset; interactable and raycast blocking keep their
        // previous values.
        cg.alpha = 0f;
        isUIOn = false;
    }
}
