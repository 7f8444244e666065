/*
 * Fetches the app's JSON configuration, remembers the server's LAST-MODIFIED header in PlayerPrefs
 * and passes the parsed settings to the ISetFromConfig components on the setFromConfig objects.
 * InitDownloadRoutine is the startup path. It downloads, gathers the listeners, deserialises,
 * notifies them one per frame and then AppSpecific, and finally opens either the web-to-app launch
 * or the discover scene. When the app resumes outside SDInitial, CheckConfigVersionOnResume
 * fetches the config again and resets the app if the header changed. Both paths go through
 * GetConfig, which reports the text and the date through callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Network controller gets the json. It then sends the relevent info to all objects within the app that needs configure.
/// Will trigger download for models rather than waiting for request from user.
/// </summary>
[DisallowMultipleComponent]
public class NetworkController : MonoBehaviour
{
    /// <summary>
    /// Shared by both download paths; it is cleared on level load so a later check never sees an
    /// earlier scene's config.
    /// </summary>
    private string configJSON;
	/// <summary>
	/// Stops a second resume check from starting while one is still waiting on the network.
	/// </summary>
	private bool checkConfigSentinel;

	public GameObject[] setFromConfig;

	private void OnLevelWasLoaded ()
	{
		configJSON = null;
	}

	void OnApplicationPause (bool value)
	{
		if (!value) {
			if (Application.loadedLevelName != "SDInitial") {
				StartCoroutine(CheckConfigVersionOnResume());
			}
		}
	}

    public IEnumerator InitDownloadRoutine(string version)
	{
		yield return StartCoroutine (DownloadConfig ());
		// A null config means the download failed, so no listener is configured and no scene is
		// loaded.
		if (configJSON == null) {
			yield break;
		}
		Singleton<AppController>.Instance.NetworkError (false);
		yield return null;
		var settersList = new List<ISetFromConfig> ();		
		// Yields after each object to spread the GetComponents calls over frames.
		foreach(var obj in setFromConfig) {
			ISetFromConfig[] listeners = Helper.ConvertToArray<ISetFromConfig> (obj.GetComponents (typeof(ISetFromConfig)));
			settersList.AddRange (listeners);
			yield return null;
		}

		using(var jsonObj = JSON.JSONObject.Parse(configJSON)) {        
			// Listeners receive the typed ConfigSettings; jsonObj is only logged.
			using (ConfigSettings config = (ConfigSettings)JSON.JSONSerialize.Deserialize(typeof(ConfigSettings), configJSON)) { 
				Debug.Log(jsonObj);
				foreach (var listener in settersList) {
					listener.SetFromAppConfig (config);
					yield return null;
				}
				gameObject.GetComponent<AppSpecific>().SetComponentsOnApp(config);
			}
		}

		if (Singleton<AppController>.Instance.Web2AppRef.LaunchedFromWeb2App ()) {
			Singleton<AppController>.Instance.Web2AppRef.ApplyWeb2AppLaunch ();
		} else {
			Singleton<AppController>.Instance.LoadScene ("SDDiscoverScene", WebViewController.View.None);
		}
    }

	IEnumerator DownloadConfig ()
	{
		string newDate = null;
		yield return StartCoroutine (GetConfig (
			(string result) => { configJSON = result; }, 
			(string value) => { newDate = value; } 
		));
		// Records the date this download returned, which the resume check compares against.
		PlayerPrefs.SetString ("LAST-MODIFIED", newDate);
	}
      
	IEnumerator CheckConfigVersionOnResume ()
	{
		if (checkConfigSentinel) {
			yield break;
		}

		checkConfigSentinel = true;
		string newDate = null;
		yield return StartCoroutine (GetConfig (
			(string result) => { configJSON = result; }, 
			(string value) => { newDate = value; }
		));
		checkConfigSentinel = false;

		if (configJSON == null) {
			Debug.LogError ("No config found");
			yield break;
		}

		string checkConfig = PlayerPrefs.GetString ("LAST-MODIFIED");
		if (checkConfig == null) {
			Debug.Log ("No previous recording");
			yield break;
		}
		// Only a non-null date that differs from the stored one triggers a reset; it is stored
		// first so the same version does not reset the app again.
		if (newDate != null && newDate != checkConfig) {
			PlayerPrefs.SetString ("LAST-MODIFIED", newDate);
			Singleton<AppController>.Instance.ResetApp ();
		}
	}

	IEnumerator GetConfig (Action<string> configAction, Action<string> newDateAction)
	{
		var configURL = Singleton<AppController>.Instance.GetConfigURL();
		Debug.Log (configURL);
		// No body is sent and the header dictionary is empty, so this is a plain GET.
		var www = new WWW(configURL, null, new Dictionary<string,string>());   
		yield return www;

		bool eventSent = false;
		Singleton<AppController>.Instance.NetworkError (false);
		// On error, callers first receive null for both values, the error is reported to
		// analytics, and the request is retried once while the network error flag is raised.
		if (www.error != null) {
			Debug.Log ("Network Controller " + www.error + " " + configURL);
			configAction.Invoke(null);
			newDateAction.Invoke (null);
			if (!eventSent) {
				eventSent = true;
				Analytics.SendAnalytic ("TrackError",
					new string[] {
					"Appname",
					"Exception",
					"Class",
					"Method"
				}, 
					new object[] {
					Singleton<AppController>.Instance.ApplicationName,
					www.error,
					GetType ().ToString (),
					"GetConfig"
				});
			}
			www =  new WWW(configURL, null, new Dictionary<string,string>());   
			Singleton<AppController>.Instance.NetworkError (true);
			yield return www;
		}
		// Invalid JSON ends the routine without calling the callbacks again, so callers keep
		// whatever they last received.
		var jsonCheck = JSON.JSONObject.Parse (www.text);
		if (jsonCheck == null) {
			Debug.LogError ("The config file is not valid " + www.text);
			yield break;
		}
		Singleton<AppController>.Instance.NetworkError (false);
		string newDate = null;
		Dictionary<string, string> responseHeader = www.responseHeaders;
		// The date is read only under this exact header key; otherwise it stays null.
		if (responseHeader.ContainsKey ("LAST-MODIFIED")) {
			newDate = responseHeader ["LAST-MODIFIED"];
		}
		string result = null;
		result = www.text;
		configAction.Invoke (result);
		newDateAction.Invoke (newDate);
	}
}
