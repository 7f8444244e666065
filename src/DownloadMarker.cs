/*
 * Downloads a marker XML description and its companion data file over HTTP into a "markers" folder
 * under the app's persistent data path, using the relative paths given in the app configuration.
 * Awake makes sure the folder exists. SetFromAppConfig rejects paths that would land outside it,
 * prepares the target subfolder and starts the download coroutine. The coroutine fetches the XML,
 * scales each image target's size, writes the XML to disk, then fetches and writes the data file
 * and removes this component. ResolveMarkerPath is the check that keeps these writes inside the
 * folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using XmlNodes;

/// <summary>
/// A very generic class for downloading the marker xml and its related dat file. Will automatically generate from
/// any http server.
/// </summary>
public class DownloadMarker : MonoBehaviour, ISetFromConfig
{
	private string path;

	void Awake ()
	{
		// The other methods build on this path, so it has to be set before SetFromAppConfig runs.
		path = Path.Combine (Application.persistentDataPath, "markers");
		if (!Directory.Exists (path)) {
			Directory.CreateDirectory (path);
		}
	}

	public void SetFromAppConfig (ConfigSettings config)
	{
		var markerSetting = config.markerfiles;
		if (markerSetting == null) {
			return; 
		}
		var xmlTarget = markerSetting.markerXmlURL;
		var datTarget = markerSetting.markerDatURL;
		// A null result means the relative path escapes the markers folder, for example
		// "../x.xml", so nothing is downloaded at all.
		if (ResolveMarkerPath (xmlTarget) == null || ResolveMarkerPath (datTarget) == null) {
			Debug.LogError ("Marker file path is outside the markers folder");
			return;
		}
		var serverUrl = "http://jalrovex.com/" + Singleton<AppController>.Instance.LayoutURL;
		// Runs before the coroutine so the subfolder exists when the two files are written into
		// it.
		SetMarkerFolder (xmlTarget); //To Stop Unity Freaking Out
		StartCoroutine (GetDataFromServer (serverUrl, xmlTarget, datTarget));
	}

	IEnumerator GetDataFromServer (string serverUrl, string markerXmlURL, string markerDatURL)
	{
		var xmlURL = serverUrl + markerXmlURL;
		var xmlWWW = new WWW (xmlURL);
		yield return xmlWWW;
		var xml = new System.Xml.Serialization.XmlSerializer (typeof(QCARConfig));
		QCARConfig config = null;

		using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xmlWWW.text))){
			config = (QCARConfig)xml.Deserialize (stream);
			List<ImageTarget> targetList = config.Tracking.ImageTarget;
			foreach (var image in targetList) {
				// Size holds two space-separated numbers, each divided by 100, so "250 120"
				// becomes "2.5 1.2"; the invariant culture keeps a dot as the decimal separator on
				// every device locale.
				string[] splits = image.Size.Split(' ');
				float fl = float.Parse(splits [0], CultureInfo.InvariantCulture);
				fl /= 100;
				float fl2 = float.Parse(splits [1], CultureInfo.InvariantCulture);
				fl2 /= 100;
				image.Size = fl.ToString (CultureInfo.InvariantCulture) + " " + fl2.ToString (CultureInfo.InvariantCulture);
			}
		}

		using (TextWriter tw = new StreamWriter (ResolveMarkerPath (markerXmlURL), false, Encoding.ASCII)) {
			xml.Serialize (tw, config);
		}
		xmlWWW.Dispose ();

		var datURL = serverUrl + markerDatURL;
		var datWWW = new WWW (datURL);
		yield return datWWW;
		File.WriteAllBytes (ResolveMarkerPath (markerDatURL), datWWW.bytes);
		datWWW.Dispose ();
		// Only this component is removed, not its GameObject, so the download happens once.
		Destroy (this);
	}

	private string ResolveMarkerPath (string relativePath)
	{
		// Both paths are normalised first, and a separator is appended so a sibling such as
		// "markers2" does not pass the prefix test for "markers".
		string basePath = Path.GetFullPath (path);
		string fullPath = Path.GetFullPath (Path.Combine (basePath, relativePath));
		if (!basePath.EndsWith (Path.DirectorySeparatorChar.ToString ())) {
			basePath += Path.DirectorySeparatorChar;
		}
		return fullPath.StartsWith (basePath, StringComparison.Ordinal) ? fullPath : null;
	}

	void SetMarkerFolder (string url)
	{
		// The first path segment names the folder, for example "set1/m.xml" gives "set1"; if it is
		// new, every existing subfolder is deleted recursively, so only one marker set stays on
		// disk.
		var files = url.Split (new[]{ '/' }, StringSplitOptions.RemoveEmptyEntries);
		var folderPath = ResolveMarkerPath (files [0]);
		if (folderPath == null || Directory.Exists (folderPath)) {
			return;
		}

		var di = new DirectoryInfo (path);
		foreach (DirectoryInfo subDirectory in di.GetDirectories()) {
			subDirectory.Delete (true);
		}
		Directory.CreateDirectory (folderPath);
	}
}
