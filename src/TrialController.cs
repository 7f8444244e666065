/*
 * Keeps a fixed list of trial marker IDs and, when asked, starts a product data download for a
 * given ID; the list is filled in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class TrialController : Singleton<TrialController>
{
	public bool correctTrialID;
	public bool trialCanceled;
	private List<string> trialMarkerIDs = new List<string> ();
	public List<string> TrialMarkerIDs {
		get { return trialMarkerIDs; }
	}

	void Awake ()
	{
		trialMarkerIDs.Add ("8a24fe11943f4d27a8a9a6d056e4170c"); 
		trialMarkerIDs.Add ("10a740caf089469f9edba61e51e216ee");
	}

	public void SetTrialID (string newID)
	{
		// Needs a DownloadController on the same GameObject; the request asks for the 3D view, and
		// correctTrialID is then cleared.
		DownloadController dc = GetComponent<DownloadController> ();
        dc.GetProductData(null, new ProductRequestEventArg(newID, WebViewController.View.ThreeD));
		correctTrialID = false;
	}
}
