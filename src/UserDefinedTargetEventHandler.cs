using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vuforia;

/// <summary>
/// This handler supports the custom target creation
/// </summary>

[RequireComponent(typeof(UserDefinedTargetBuildingBehaviour))]
public class UserDefinedTargetEventHandler : MonoBehaviour, IUserDefinedTarget, IUserDefinedTargetEventHandler
{
    #region PRIVATE_MEMBERS
    [SerializeField] private ImageTargetBehaviour imageTargetTemplate;

    #region TargetBuilding
    private UserDefinedTargetBuildingBehaviour mTargetBuildingBehaviour;
    private ObjectTracker mImageTracker;
    private DataSet mBuiltDataSet;
    private int mTargetCounter;

    /// <summary>
    ///     Keep track the quality of target being scanned unfiltered
    /// </summary>
    private List<IUserDefinedTargetFrameQualityListener> list;

    #endregion // TargetBuilding
    #endregion // PRIVATE_MEMBERS


    #region IUserDefinedTarget

    /// <summary>
    /// This event is raised while scanning the real world enviroment 
    /// and passes the frame quality as an integer
    /// </summary>

    public event Action<int> OnFrameQualityModified = (int quality) => { };

    /// <summary>
    ///     This event is raised after the ObjectTracker is initialize :
    ///     The user can use the imageTracker object through this event
    /// </summary>
    public event Action<ObjectTracker> OnImageTargetInitialized = (ObjectTracker image) => { };

    #endregion // IUserDefinedTarget

    #region UnityMethod
    /// <summary> Awake Message </summary>
    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Initialize Target Building Monobehaviour and subs the events
    /// </summary>
    void Init()
    {
        // Only an error is logged here and initialization continues.
        if (imageTargetTemplate == null)
        {
            Debug.LogError("Missing image template prefab in " + this.GetType());
        }

        mTargetBuildingBehaviour = GetComponent<UserDefinedTargetBuildingBehaviour>();
        if (mTargetBuildingBehaviour)
        {
            mTargetBuildingBehaviour.RegisterEventHandler(this);
        }

        // Listeners are gathered once, from objects present at Awake. Objects added later are not
        // subscribed.
        var gameObjects = FindObjectsOfType<GameObject>();

        list = new List<IUserDefinedTargetFrameQualityListener>();

        foreach (var g in gameObjects)
        {
            IUserDefinedTargetFrameQualityListener[] listeners
                = Helper.ConvertToArray<IUserDefinedTargetFrameQualityListener>(g.GetComponents(typeof(IUserDefinedTargetFrameQualityListener)));

            list.AddRange(listeners);
        }

        foreach (var l in list)
            OnFrameQualityModified += l.GetFrameQuality;
    }

    #endregion // UnityMethod

    #region IUserDefinedTargetEventHandler
    /// <summary>
    /// Called when the target builder is initialized : Initialize the ObjectTracker component
    /// </summary>
    public void OnInitialized()
    {
        mImageTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if (mImageTracker != null)
        {
            // Create the data set:
            mBuiltDataSet = mImageTracker.CreateDataSet();
            mImageTracker.ActivateDataSet(mBuiltDataSet);

            OnImageTargetInitialized(mImageTracker);
        }
    }

    /// <summary>
    /// Raised while scanning the real world enviroment 
    /// Passes the frame quality to the listening objects
    /// </summary>
    public void OnFrameQualityChanged(ImageTargetBuilder.FrameQuality frameQuality)
    {
        // The empty default handler lets the event be raised without a null check.
        OnFrameQualityModified((int)frameQuality);
    }

    /// <summary>
    /// Raised when an finsihed scanning the real environment
    /// </summary>
    public void OnNewTrackableSource(TrackableSource trackableSource)
    {
        // The counter rises before naming, so the first created object is "UserDefinedTarget-1".
        mTargetCounter++;

        //Deactive the data set to add the new Image Target
        mImageTracker.DeactivateDataSet(mBuiltDataSet);

        // The dataset is capped at five targets. With five stored, the oldest is removed leaving
        // four, and the new one brings it back to five.
        if (mBuiltDataSet.HasReachedTrackableLimit() || mBuiltDataSet.GetTrackables().Count() >= 5)
        {
            IEnumerable<Trackable> trackables = mBuiltDataSet.GetTrackables();
            Trackable oldest = null;
            // Destroying the oldest target if the limit has reached
            foreach (Trackable trackable in trackables)
            {
                // The lowest ID is treated as the oldest. The first trackable seeds the comparison
                // while oldest is null.
                if (oldest == null || trackable.ID < oldest.ID)
                {
                    oldest = trackable;
                }
            }

            if (oldest != null)
            {
                Debug.Log("Destroying oldest trackable in UDT dataset: " + oldest.Name);
                // Passing true also destroys the game object bound to the trackable.
                mBuiltDataSet.Destroy(oldest, true);
            }
        }

        // Final Tracker is a copy of the ImageTarget (imageTargetTemplate)
        var copy = (ImageTargetBehaviour)Instantiate(imageTargetTemplate);
        copy.gameObject.name = "UserDefinedTarget-" + mTargetCounter;

        // Creating the new trackable source
        mBuiltDataSet.CreateTrackable(trackableSource, copy.gameObject);
        // Reactivation must follow CreateTrackable, because the dataset was deactivated above so
        // it could be changed.
        mImageTracker.ActivateDataSet(mBuiltDataSet);

        // Extended tracking is not supported in custom target
        StopExtendedTracking();
    }
    #endregion //IUserDefinedTargetEventHandler
    #region PUBLIC_METHODS

    /// <summary>
    /// Building the custom target
    /// </summary>
    public void BuildNewTarget()
    {
        mImageTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        // A dataset is created here only if OnInitialized has not made one, so an existing dataset
        // and its targets are kept.
        if (mImageTracker != null && mBuiltDataSet == null)
        {
            mBuiltDataSet = mImageTracker.CreateDataSet(); mImageTracker.ActivateDataSet(mBuiltDataSet);
        }

        // This uses the counter before OnNewTrackableSource increments it, so the first build is
        // named "<TrackableName>-0".
        string targetName = string.Format("{0}-{1}", imageTargetTemplate.TrackableName, mTargetCounter);

        mTargetBuildingBehaviour.BuildNewTarget(targetName, imageTargetTemplate.GetSize().x);
    }

    #endregion //PUBLIC_METHODS

    #region PRIVATE_METHODS

    /// <summary>
    /// Custom Targets Do NOT support Extended Tracking
    /// For the sake of good practice, we stop the extended tracking, if any, on all the child created ImageTargets.
    /// Furthermore, we activate the extended tracking only for the most recent ImageTarget.
    /// As such, on a Target Building event, we stop the extended tracking if supported for all trackables and re-start it only for the last child created
    /// </summary>
    void StopExtendedTracking()
    {
        StateManager sm = TrackerManager.Instance.GetStateManager();
        foreach (var tb in sm.GetTrackableBehaviours())
        {
            ImageTargetBehaviour it = tb as ImageTargetBehaviour;
            if (it != null)
            {
                it.ImageTarget.StopExtendedTracking();
            }
        }
        // we activate the extended tracking for last trackable activated for improved performance on device

        var trackableBehaviours = sm.GetTrackableBehaviours().ToList();

        // The last behaviour reported by the state manager is taken as the newest. Extended
        // tracking was just stopped for every image target, so only this one restarts it.
        ImageTargetBehaviour newTb = trackableBehaviours[trackableBehaviours.Count - 1] as ImageTargetBehaviour;
        if (newTb != null)
        {
            newTb.ImageTarget.StartExtendedTracking();
        }

    }

    /// <summary> Raised when destoyed </summary>
    void OnDestroy()
    {
        foreach (var l in list)
            OnFrameQualityModified -= l.GetFrameQuality;

        // This also drops the empty default handler, leaving the event with no subscribers.
        OnFrameQualityModified = null;
    }

    #endregion
}
