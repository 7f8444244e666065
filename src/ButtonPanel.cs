/*
 * Controls which action buttons under a panel are visible in each app state. Every child is
 * collected once into an array. Each Set method first hides all children and then shows at most
 * one button. The modelReady flag decides whether the place button appears in 3D view. Initialize
 * should be called with the state machine, though SetAllOff builds the array on demand.
 */
using System.Collections.Generic;
using UnityEngine;

/// button panel is a child of Canvas->MainUI
public class ButtonPanel : MonoBehaviour, IAppStateListener
{
    [SerializeField]
    private GameObject placeBtn;
    [SerializeField]
    private GameObject cameraBtn;
    [SerializeField]
    private GameObject shareButton;
    
    GameObject[] btns;

    /// <summary>
    /// Set when a model becomes ready and cleared by SetDiscover.
    /// </summary>
    bool modelReady;

    AppStateMachine appState;

    public void Initialize(AppStateMachine newAppState)
    {
        appState = newAppState;
        InitButtonArray();
    }

    void InitButtonArray()
    {
        List<GameObject> childObjs = new List<GameObject>();
        foreach (Transform t in transform)
        {
            childObjs.Add(t.gameObject);
        }
        btns = childObjs.ToArray();
        SetAllOff();
    }

    /// <summary>
    /// In the AR scan and AR scene states no button is changed. In freeze view the camera button
    /// appears. In any other state, or when there is no state machine, the place button appears.
    /// Other buttons are not hidden first.
    /// </summary>
    public void HandleOnModelReady()
    {
        modelReady = true;

        if (appState != null)
        {
            AppStateMachine.AppState state = (AppStateMachine.AppState) appState.CurrentState;

            if (state == AppStateMachine.AppState.ScanAR || state == AppStateMachine.AppState.SceneAR)
            {
                return;
            }
            else if (state == AppStateMachine.AppState.FreezeView)
            {
                Helper.SetActiveWithCheck(cameraBtn, true);
                return;
            }
        }
        Helper.SetActiveWithCheck(placeBtn, true);
    }

    #region SETSTATE STUFF

    public void SetDiscover(string str)
    {
        SetAllOff();
        modelReady = false;
        
    }

    public void Set3DView()
    {
        SetAllOff();
        if (modelReady)
        {
            Helper.SetActiveWithCheck(placeBtn, true);
        }
    }

    public void SetRealView()
    {
        SetAllOff();
        Helper.SetActiveWithCheck(cameraBtn, true);
    }

    public void SetTutorial()
    {
        SetAllOff();
    }

    public void SetScan()
    {
        SetAllOff();
    }

	public void SetSharing(bool value)
	{
		SetAllOff();
		Helper.SetActiveWithCheck(shareButton, value);
	}

    public void SetSwatchOn(bool value)
    {
        SetAllOff();
    }

    public void SetFreezeView()
    {
        SetAllOff();
    }

    public void SetHelp()
    {
        SetAllOff();
    }

    public void SetAllOff()
    {
        // Builds the array lazily, so a call made before Initialize still works.
        if (btns == null) { InitButtonArray(); }
        
        foreach (GameObject btn in btns)
        {
            Helper.SetActiveWithCheck(btn, false);
        }
    }

    #endregion
}
