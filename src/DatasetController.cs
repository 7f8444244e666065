/*
 * Loads a Vuforia dataset stored on the device once the IUserDefinedTarget component on the same
 * object reports that its ObjectTracker is ready. Awake subscribes OnInit to that event and
 * OnDestroy unsubscribes it. OnInit skips everything when cloud recognition is on. Otherwise it
 * loads the application's XML dataset from the first folder under persistentDataPath/markers,
 * activates it, and starts extended tracking on every trackable that belongs to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Vuforia;

public class DatasetController : Singleton<DatasetController> {

    private IUserDefinedTarget userDefined;

    void Awake()
    {
        userDefined = (IUserDefinedTarget)GetComponent(typeof(IUserDefinedTarget));
        if (userDefined != null)
        {
            userDefined.OnImageTargetInitialized += OnInit;
        }
    }
    
    private void OnDestroy()
    {
        if (userDefined != null)
        {
            userDefined.OnImageTargetInitialized -= OnInit;
            userDefined = null;
        }
    }

    public void OnInit(ObjectTracker currentTracker)
    {
        if(Singleton<AppController>.Instance.useCloudReco)
        {
            return;
        }
        var markersPath = Path.Combine(Application.persistentDataPath, "markers/");
        // A missing markers folder is treated like an empty one, and both cases leave the tracker
        // unchanged.
        var subfolders = Directory.Exists(markersPath) ? Directory.GetDirectories(markersPath) : new string[0];
        if (subfolders.Length == 0)
        {
            return;
        }

        // Only the first subfolder is used, and Directory.GetDirectories does not guarantee an
        // order. For example, the path is markers/<folder>/<ApplicationName>.xml.
        var dataPath = Path.Combine(subfolders[0], Singleton<AppController>.Instance.ApplicationName + ".xml");
        if (DataSet.Exists(dataPath, QCARUnity.StorageType.STORAGE_ABSOLUTE))
        {
            if (currentTracker != null)
            {
                DataSet currentDataSet = currentTracker.CreateDataSet();
                // A failed load or activation logs a message and returns before extended tracking
                // starts.
                if (!currentDataSet.Load(dataPath, QCARUnity.StorageType.STORAGE_ABSOLUTE))
                {
                    Debug.Log("Can't load dataset.");
                    return;
                }

                if (!currentTracker.ActivateDataSet(currentDataSet))
                {
                    Debug.Log("Could not activate data set.");
                    return;
                }

                StartExtendedTracking(currentDataSet);
            }
        }
    }

    /// <summary>
    /// For each scene trackable in the loaded dataset, this adds a LocalTrackTarget and starts
    /// extended tracking on its image target.
    /// </summary>
    private void StartExtendedTracking(DataSet currentDataSet)
    {
        IEnumerable<TrackableBehaviour> allTrackables = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();
        foreach (TrackableBehaviour behaviour in allTrackables)
        {
            if (currentDataSet.Contains(behaviour.Trackable))
            {
                behaviour.gameObject.AddComponent<LocalTrackTarget>();
                behaviour.gameObject.GetComponent<ImageTargetBehaviour>().ImageTarget.StartExtendedTracking();
            }
        }
    }
}
