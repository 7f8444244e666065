/*
 * Drives the app's screen flow as a state machine over AppState values. Initialize collects every
 * IAppStateListener component in the scene, finds the GUI state control, builds the transition
 * table and enters Discover. The Enter and Exit handlers tell all listeners which view is active,
 * show or hide the 3D camera, switch the Vuforia (QCAR) camera, and raise UnityEvents for
 * inspector hooks. Tracking events from registered ITrackingEvent sources move the app between
 * ScanAR and SceneAR. When the scene "SDTechScene" loads, it finds the 3D camera and jumps to
 * SetEntryView, or to ScanAR if none is set.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using Vuforia;

public class AppStateMachine : StateMachine, IAppState ,ITrackingEventListener  {
	/// <summary>
	/// After Discover = 1 the values count up by one, so Scene3D is 2. None means "no state":
	/// SetState ignores it, and EnterDiscover and OnLevelWasLoaded test for it.
	/// </summary>
	public enum AppState {
		None = 0,
		Discover = 1,	
		Scene3D,
		SceneAR,
		TutorialAR,
		ScanAR,
		Sharing,
		SwatchOn,
		HelpScreen,
		FreezeView,
	}
	public AppState PreviousAppState {
		get {
			return (AppState)this.PreviousState;
		}
	}
	/// <summary>
	/// State to enter when SDTechScene loads. None means ScanAR, and loading any other scene resets
	/// it to None.
	/// </summary>
	public AppState SetEntryView {
		get;
		set;
	}
	/// <summary>
	/// The state that SwatchOn was entered from, recorded by EnterSwatchOn and returned to by
	/// HandleOnPressTexture. This is separate from the base PreviousState.
	/// </summary>
	private AppState previousState = AppState.None;
	private GameObject camera3D = null;
	private IGUIStateControl guiStateControl;
	// Delegates
	public UnityEvent OnTrackingFound;
	public UnityEvent OnTrackingLost;
	public UnityEvent OnEnter3DScene;
	public UnityEvent OnEnterARTechScene;
	public UnityEvent OnEnterScan;
	public UnityEvent OnSharing;
	public UnityEvent OnEnterFreezeView;
	public UnityEvent OnHTMLExit;
	public UnityEvent OnQuit;
	public UnityEvent OnOrientationChange;
	/// <summary>
	/// Looked up lazily by SetQCARCamera and reused afterwards.
	/// </summary>
	private QCARBehaviour qcarBehaviour;
    private List<IAppStateListener> appStateListener;
    /// <summary>
    /// Last seen device orientation, compared every frame in Update.
    /// </summary>
    private DeviceOrientation orientation;

	/// <summary>
	/// Does nothing before Initialize has created the list.
	/// </summary>
	public void RemoveIAppStateListener(IAppStateListener listener)
	{
        if(appStateListener != null)
        {
            appStateListener.Remove(listener);
        }
	}

    /// <summary>
    /// The listener list is built before InitStateMachine, so handlers that run during the first
    /// transition find a list to iterate.
    /// </summary>
    public void Initialize()
    {
        var objects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
        appStateListener = new List<IAppStateListener>();
        foreach (var gameObject in objects)
        {
            // A GameObject with several listener components adds each of them, and a listener may
            // receive a callback once per component.
            var components = Helper.ConvertToArray<IAppStateListener>(gameObject.GetComponents(typeof(IAppStateListener)));
            appStateListener.AddRange(components);
        }

        var guiObject = Singleton<AppController>.Instance.UIControllerGameObject;
        guiStateControl = (IGUIStateControl)guiObject.GetComponent(typeof(IGUIStateControl));
	    this.InitStateMachine (false);
	    // Seeding the orientation stops Update from raising OnOrientationChange on the first
	    // frame.
	    orientation = Input.deviceOrientation;
    }

    /// <summary>
    /// Unity calls this after a scene loads. For example, with SetEntryView = Scene3D the app
    /// enters Scene3D, and with None it enters ScanAR.
    /// </summary>
    private void OnLevelWasLoaded()
    {
        if (Application.loadedLevelName == "SDTechScene")
        {
            camera3D = GameObject.Find("3DCamera");
            if (SetEntryView == AppState.None)
            {
                ChangeCurrentState(AppState.ScanAR);
            }
            else
            {
                ChangeCurrentState(SetEntryView);
            }
        }
        else
        {
            // Clearing SetEntryView means the next SDTechScene load starts in ScanAR unless a
            // caller sets it again.
            camera3D = null;
            SetEntryView = AppState.None;
        }
    }

    private void OnDestroy()
    {
        if (guiStateControl != null)
        {
            guiStateControl = null;
        }
    }

	/// <summary>
	/// Returns to the state recorded by EnterSwatchOn. Before any SwatchOn entry, previousState is
	/// still None.
	/// </summary>
	public void HandleOnPressTexture()
	{
		this.ChangeCurrentState (previousState);
		
	}

	/// <summary>
	/// None is dropped silently, and forceTransition is passed unchanged to the base machine.
	/// </summary>
	public void SetState(AppState state, bool forceTransition = false)
	{
		if(state == AppState.None)
		{
			return;
		}
		ChangeCurrentState(state, forceTransition);
	}

	protected override void Update()
	{
		base.Update();
		// The event fires once for each change, not on every frame.
		if (orientation != Input.deviceOrientation)
        {
            orientation = Input.deviceOrientation;
            OnOrientationChange.Invoke();
        }
	}

	/// <summary>
	/// Acts only when leaving a real state. It raises OnQuit, passes the old state's name to
	/// listeners, loads SDDiscoverScene and clears scan mode. Entry from None does nothing.
	/// </summary>
	protected void EnterDiscover (System.Enum oldState)
	{
		if(System.Convert.ToInt32(oldState) != (int)AppState.None)
		{
            OnQuit.Invoke();
            foreach(var obj in appStateListener)
            {
		        // ToString gives the enum name, for example "SceneAR".
		        obj.SetDiscover(PreviousState.ToString());    
            }
            Singleton<AppController>.Instance.LoadScene("SDDiscoverScene", WebViewController.View.None);
			Singleton<AppController>.Instance.scanMode = false;
		}
	}

	protected void ExitDiscover (System.Enum nextState)
	{
		OnHTMLExit.Invoke ();
	}

	protected void EnterScene3D (System.Enum oldState)
	{
        foreach(var obj in appStateListener)
        {
		    obj.Set3DView();    
        }
		
		// The 3D camera is activated before its positioning is initialised and before the AR
		// camera is switched off.
		Helper.SetActiveWithCheck (camera3D, true);
		Camera3DPositioning cameraPositioning = camera3D.GetComponent<Camera3DPositioning>();
		cameraPositioning.Init ();
		// Disable QCAR
		SetQCARCamera(false );
		// Returning from SwatchOn does not raise OnEnter3DScene a second time.
		if((AppState)oldState != AppState.SwatchOn)
		{
			OnEnter3DScene.Invoke();
		}

	}
		
	/// <summary>
	/// Hides the 3D camera but leaves the QCAR camera as it is. OnEnterARTechScene is skipped when
	/// coming back from SwatchOn.
	/// </summary>
	protected void EnterSceneAR (System.Enum oldState)
	{
        foreach(var obj in appStateListener)
        {
		    obj.SetRealView ();
        }
		Helper.SetActiveWithCheck (camera3D, false);
		if((AppState)oldState != AppState.SwatchOn)
		{
			OnEnterARTechScene.Invoke();
		}
	}

	protected void EnterFreezeView(System.Enum oldState)
	{
		// Only when coming from Discover is the 3D camera shown, with its Camera3DPositioning
		// disabled.
		if((AppState)oldState == AppState.Discover)
		{
			Helper.SetActiveWithCheck (camera3D, true);
			Camera3DPositioning cameraPositioning = camera3D.GetComponent<Camera3DPositioning>();
			cameraPositioning.enabled = false;
		}
		SetQCARCamera(false);
        foreach(var obj in appStateListener)
        {
		    obj.SetFreezeView();
        }
		if((AppState)oldState != AppState.SwatchOn)
		{
			OnEnterFreezeView.Invoke();
		}
	}

	/// <summary>
	/// Turns both the QCARBehaviour on arCamera and the first QCARCameraController found on or off.
	/// The behaviour is cached on first use, but the controller is looked up again on every call.
	/// </summary>
	private void SetQCARCamera(bool value)
	{
		if(qcarBehaviour == null)
		{
			var cameraObject = Singleton<AppController>.Instance.arCamera;
			if(cameraObject != null)
			{
				qcarBehaviour = cameraObject.GetComponent<QCARBehaviour>();	
			}
		}

		qcarBehaviour.enabled = value;
		GameObject.FindObjectOfType<QCARCameraController>().enabled = value;
	}

	protected void EnterScanAR (System.Enum oldState) 
	{
        foreach(var obj in appStateListener)
        {
		    obj.SetScan ();
        }
		// Scanning needs the AR tracking camera running and the 3D camera hidden.
		SetQCARCamera (true);
		Helper.SetActiveWithCheck (camera3D, false);

	}

	/// <summary>
	/// Runs only while the "showntutorial" key is missing. It requests camera permission, then
	/// either jumps to ScanAR when no tutorial screen exists, or disables QCAR and shows the
	/// tutorial. Once the key exists, every entry goes straight to ScanAR.
	/// </summary>
	protected void EnterTutorialAR (System.Enum oldState) 
	{
		if(!PlayerPrefs.HasKey("showntutorial"))
		{
			NativeBridge.camera_permission();
			// Skip tutorial screen if not provided
			if(!Singleton<AppController>.Instance.HasTutorialScreen)
            {
				ChangeCurrentState(AppState.ScanAR);
				return;
			}

            SetQCARCamera(false);

            foreach (var obj in appStateListener)
            {
                obj.SetTutorial();
            }

			// Written only after the tutorial has been shown. The skip path leaves the key unset,
			// so the permission request repeats on the next entry.
			PlayerPrefs.SetInt("showntutorial", 1);
		}
		else
		{
		    ChangeCurrentState(AppState.ScanAR);
		}
	}
	
	protected void ExitTutorialAR (System.Enum nextState)
	{
		OnEnterScan.Invoke();
	}
			
	/// <summary>
	/// Sets listeners' sharing flag to true and ExitSharing sets it back to false, so the flag
	/// reflects whether Sharing is active.
	/// </summary>
	protected void EnterSharing (System.Enum oldState)
	{
        foreach(var obj in appStateListener)
        {
		    obj.SetSharing (true);
        }
		OnSharing.Invoke();

	}
	protected void ExitSharing (System.Enum oldState)
	{
        foreach(var obj in appStateListener)
        {
		    obj.SetSharing (false);
        }		
	}

	protected void EnterSwatchOn (System.Enum oldState) 
	{
        foreach(var obj in appStateListener)
        {
		    obj.SetSwatchOn (true);
        }
		// Stored so that HandleOnPressTexture can return to the view the swatch was opened from.
		previousState=(AppState)oldState;
	}
		
	protected void ExitSwatchOn (System.Enum oldState) 
	{
        foreach(var obj in appStateListener)
        {
		    obj.SetSwatchOn (false);
        }
	}
	
	protected void EnterHelpScreen (System.Enum oldState) 
	{
        foreach(var obj in appStateListener)
        {
		    obj.SetHelp ();
        }	
    }
	
	/// <summary>
	/// Each call lists the states reachable from the first argument. For example, ScanAR may go to
	/// Discover, SceneAR or HelpScreen, but not straight to Scene3D.
	/// </summary>
	protected void InitStateMachine(bool debug)
	{
		// setReplaceArguments - whether this machine will change a state to a proper
		// one if attempted to change to a class that hasn't been defined as state yet.
	    this.InitializeStateMachineWithTransitions (debug, true);
		// Explicit all states here with explicit transitions. 
		// It is possible to do it one-by-one later. With this code you can see everything at glance.
		CreateNewStateWithTransitions (AppState.Discover,
		   new System.Enum[] { AppState.Scene3D, AppState.TutorialAR, AppState.ScanAR, AppState.FreezeView });
		CreateNewStateWithTransitions (AppState.Scene3D,
		   new System.Enum[] { AppState.HelpScreen, AppState.Discover, AppState.TutorialAR, AppState.SwatchOn });
		CreateNewStateWithTransitions (AppState.TutorialAR,
		   new System.Enum[] { AppState.Discover, AppState.ScanAR });
		CreateNewStateWithTransitions (AppState.ScanAR,
		   new System.Enum[] { AppState.Discover, AppState.SceneAR, AppState.HelpScreen });
		CreateNewStateWithTransitions (AppState.SceneAR,
		   new System.Enum[] { AppState.Discover, AppState.Scene3D, AppState.SwatchOn, AppState.ScanAR, AppState.Sharing });
		CreateNewStateWithTransitions (AppState.Sharing,
            new System.Enum[] { AppState.SceneAR,AppState.FreezeView,AppState.Discover });
		CreateNewStateWithTransitions (AppState.SwatchOn,
		   new System.Enum[] { AppState.Discover, AppState.Scene3D, AppState.SceneAR, AppState.FreezeView });
		CreateNewStateWithTransitions (AppState.HelpScreen,
		   new System.Enum[] { AppState.Scene3D, AppState.ScanAR, AppState.SceneAR });
		CreateNewStateWithTransitions (AppState.FreezeView,
		   new System.Enum[] { AppState.Discover, AppState.SwatchOn, AppState.Sharing });
		// EnterDiscover does nothing when the old state is None, so start-up does not reload the
		// Discover scene.
		this.ChangeCurrentState (AppState.Discover);
	}

	public AppState CurrentAppState 
	{
		get {
			return (AppState)this.CurrentState;
		}
	}

	/// <summary>
	/// UnregisterTrackingEvent must be called with the same handler to detach both subscriptions.
	/// </summary>
	public void RegisterTrackingEvent(ITrackingEvent handler)
	{
		handler.OnTrackingFound += HandleOnTrackingFound;
		handler.OnTrackingLost += HandleOnTrackingLost;
	}

	public void UnregisterTrackingEvent(ITrackingEvent handler)
	{
		handler.OnTrackingFound -= HandleOnTrackingFound;
		handler.OnTrackingLost -= HandleOnTrackingLost;
	}
	
	/// <summary>
	/// Ignored unless the app is scanning. A found target raises OnTrackingFound and then moves to
	/// SceneAR.
	/// </summary>
	private void HandleOnTrackingFound()
	{
		if((AppState)CurrentState != AppState.ScanAR)
        {
            return;
        }
		OnTrackingFound.Invoke();
		ChangeCurrentState(AppState.SceneAR);
	}

	/// <summary>
	/// Mirrors HandleOnTrackingFound: only in SceneAR does losing the target raise OnTrackingLost
	/// and return to ScanAR.
	/// </summary>
	private void HandleOnTrackingLost()
	{
        if((AppState)CurrentState != AppState.SceneAR)
        {
            return;
        }
		OnTrackingLost.Invoke();
		ChangeCurrentState(AppState.ScanAR);
	}
}
