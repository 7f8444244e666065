/*
 * Handles cloud recognition for scan mode. Awake registers it with the CloudRecoBehaviour on its
 * object, OnInitialized starts recognition, and each new scan clears the earlier trackables. A
 * search result selects a trial marker when TrialController knows its id. Otherwise, if it carries
 * metadata, DownloadController is asked for the product it names, for the AR view. Only then is
 * tracking enabled with the template target.
 */
using UnityEngine;
using Vuforia;

/// <summary>
/// Scan mode: a cloud match names the product to show, and tracking of the match starts
/// </summary>
public class CloudRecoEventHandler : MonoBehaviour, ICloudRecoEventHandler
{
    [SerializeField]
    private ImageTargetBehaviour imageTargetTemplate;

    void Awake()
    {
        CloudRecoBehaviour cloudReco = GetComponent<CloudRecoBehaviour>();
        if (cloudReco != null)
        {
            cloudReco.RegisterEventHandler(this);
        }
    }

    private TargetFinder Finder
    {
        // Looked up on each use through the ObjectTracker rather than stored.
        get { return TrackerManager.Instance.GetTracker<ObjectTracker>().TargetFinder; }
    }

    public void OnInitialized()
    {
        Finder.StartRecognition();
    }

    public void OnStateChanged(bool scanning)
    {
        // a new scan forgets the previous match
        if (scanning)
        {
            Finder.ClearTrackables(false);
        }
    }

    public void OnNewSearchResult(TargetFinder.TargetSearchResult result)
    {
        Debug.Log("Cloud match " + result.TargetName + " " + result.MetaData);

        TrialController trial = Singleton<TrialController>.Instance;
        if (trial.TrialMarkerIDs.Contains(result.UniqueTargetId))
        {
            trial.SetTrialID(result.UniqueTargetId);
        }
        else if (!string.IsNullOrEmpty(result.MetaData))
        {
            DownloadController dc = Singleton<AppController>.Instance.GetComponent<DownloadController>();
            dc.GetProductData(null, new ProductRequestEventArg(result.MetaData, WebViewController.View.AugReal));
        }
        else
        {
            Debug.LogWarning("Cloud match without a product id");
            // A match with neither a trial id nor metadata is not tracked.
            return;
        }

        Finder.EnableTracking(result, imageTargetTemplate.gameObject);
    }
}
