using UnityEngine;
using Vuforia;

/// <summary>
/// Most elements have an event set rather than having the user click on a button and have an event for action.
/// This allows for OnClick button event in editor responses rather than constant checks on each frame or wait for optional next click.
/// </summary>
public class UIAction : MonoBehaviour
{
    #region Serialized Fields

    /// <summary>
    /// The app state.
    /// </summary>
    [SerializeField]
    private AppStateMachine appState;

    /// <summary>
    /// The UIC trl.
    /// </summary>
    [SerializeField]
    private UIController uiCtrl;

    #endregion
   
    private AppStateMachine.AppState previousState;

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    private void OnDestroy()
    {
        appState = null;
        uiCtrl = null;
    }

    /// <summary>
    /// Buttons the action color button. Catches and sets colour item within the product.
    ///
    /// </summary>
    public void ButtonActionColorButton()
    {
        if (appState == null) return;

        AppStateMachine.AppState localState = appState.CurrentAppState;

        if (localState != AppStateMachine.AppState.SwatchOn)
        {
            previousState = appState.CurrentAppState;
            appState.SetState(AppStateMachine.AppState.SwatchOn, false);
        }
        else
        {
			if (previousState != AppStateMachine.AppState.None) {
				appState.SetState (previousState, false);
			}
        }
    }

	public void ButtonActionPlace ()
	{
		if (appState == null)
			return;

		AppStateMachine.AppState nextState = AppStateMachine.AppState.None;
		switch (appState.CurrentAppState) {
			case AppStateMachine.AppState.Scene3D:
				nextState = AppStateMachine.AppState.TutorialAR;
				break;
			case AppStateMachine.AppState.TutorialAR:
				nextState = AppStateMachine.AppState.ScanAR;
				break;
		}
		if (nextState != AppStateMachine.AppState.None) {
			appState.SetState (nextState, false);
		}
	}

    /// <summary>
    /// Buttons the action tutorial skip.
    /// </summary>
    public void ButtonActionTutorialSkip()
    {
		if (appState != null) {
			appState.SetState (AppStateMachine.AppState.ScanAR, false);
		}
    }

    /// <summary>
    /// Buttons the action scan.
    /// </summary>
    public void ButtonActionScan()
    {
		GameObject udObj = GameObject.Find ("UserDefinedTargetController");
		udObj.GetComponent<UserDefinedTargetEventHandler> ().BuildNewTarget ();
		TrackerManager.Instance.GetTracker<ObjectTracker> ().Start();
		TrackerManager.Instance.GetTracker <ObjectTracker> ().TargetFinder.Stop();
        if (appState != null) {
			appState.SetState (AppStateMachine.AppState.SceneAR, false);
		}
    }

    /// <summary>
    /// Buttons the action snapshot.
    /// </summary>
    public void ButtonActionSnapshot()
    {
		if (appState != null) {
			appState.SetState (AppStateMachine.AppState.Sharing, false);
		}
    }

    /// <summary>
    /// Buttons the action quit.
    /// </summary>
    public void ButtonActionQuit()
    {
        AppStateMachine.AppState localState = appState.CurrentAppState;
		AppStateMachine.AppState setState = localState == AppStateMachine.AppState.Sharing ? 
			appState.PreviousAppState :
			AppStateMachine.AppState.Discover;

		appState.SetState (setState, true);
    }

	public void ButtonActionResetTransform()
    {
    }

    /// <summary>
    /// Buttons the My Spaces close.
    /// </summary>
    /// <param name="obj">Object.</param>
    public void ButtonMySpacesClose(GameObject obj)
    {
        obj.SetActive(false);
    }

    /// <summary>
    /// Buttons the action help.
    /// </summary>
    public void ButtonActionHelp()
    {
        if (appState != null)
        {
            AppStateMachine.AppState setState = appState.CurrentAppState == AppStateMachine.AppState.HelpScreen
                ? appState.PreviousAppState
                : AppStateMachine.AppState.HelpScreen;
            appState.SetState(setState, false);
        }
    }

    /// <summary>
    /// Buttons the action light.
    /// </summary>
    public void ButtonActionLight()
    {
        if (uiCtrl != null)
            uiCtrl.SetLight();
    }

	public void ButtonActionShare (GameObject go)
	{
		UIController uiController = go.GetComponent<UIController> ();
		if (uiController != null) {
			uiController.SendShareMessage ();
		}
	}

	public void ButtonActionFreeze ()
	{
		appState.SetState (AppStateMachine.AppState.Discover, false);
		Singleton<AppController>.Instance.WebView.EvaluatingJS("window.freeze_image_saved();");
	}
}
