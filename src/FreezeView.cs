/*
 * Saves a captured texture and a JSON record of the camera and model transforms and the projection
 * matrix into timestamped subfolders of FreezeStorage, and reads them back as FreezeData. Callers
 * hand over the texture through FreezeViewCallback and the JSON through GetTransforms before they
 * call SaveData, which writes both and then clears them. Unless the object was built with
 * multiItems, each local save first deletes all earlier subfolders. GetItems runs a coroutine on a
 * MonoBehaviour the caller supplies. That coroutine loads the files, stores the result as
 * CurrentFreezeData and passes it to the callback.
 */
using JSON;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// This script takes in freeze view and saves it locally. Created simple solution to
/// get stuff off of webview as I couldn't get js-c# communication to work as intended
/// </summary>
public class FreezeView
{
	public enum FreezeSaving
	{
		None,
		Local,
		Remote
	}

	/// <summary>
	/// FreezeData uses these JSON keys too, reading ProjectionMatrix back.
	/// </summary>
	public const string folder = "FreezeStorage";
	public const string CamPosition = "camPosition";
	public const string CamRotation = "camRotation";
	public const string ModelPosition = "modelPosition";
	public const string ModelRotation = "modelRotation";
	public const string ProjectionMatrix = "projectionMatrix";

	private bool initialised;
	private Texture2D texture;
	private string jsonFile;
	private string path;
	private FreezeData currentFreezeData;


	private Action deleteExistingItems = ()=>{};

	public FreezeView (bool multiItems = false)
	{
		path = Path.Combine (Application.persistentDataPath, folder);
		if (!Directory.Exists (path)) {
			Directory.CreateDirectory (path);
		}
		// With multiItems the hook is a no-op, so earlier saves are kept.
		deleteExistingItems = multiItems ? new Action(()=>{}) : DeleteExistingItems;
	}

	public bool Initialiased {
		get { return initialised; }
	}

	public FreezeData CurrentFreezeData{
		get { return currentFreezeData; }
	}

	public void FreezeViewCallback (Texture2D newTexture)
	{
		texture = newTexture;
	}

	public void GetTransforms (Transform modelTr, Transform cameraTr, Matrix4x4 fov)
	{
		jsonFile = GenerateJson (modelTr, cameraTr, fov);
	}

	public void SaveData (FreezeSaving freezeSaving = FreezeSaving.Local)
	{
		// Without a texture nothing is written, even when JSON is pending; Remote does nothing and
		// None only logs.
		if (texture == null) {
			return; 
		}
		switch (freezeSaving) {
			case FreezeSaving.Local:
				deleteExistingItems();
				// The folder name has one-second resolution, so two saves in the same second share
				// a folder and the second one overwrites New.png and New.json.
				string time = DateTime.Now.ToString("yy_MM_dd_HH_mm_ss");
				string newPath = Path.Combine(path, time);

				if (!Directory.Exists(newPath))
				{
					Directory.CreateDirectory(newPath);
				}

				string targetPath = null;
				if (texture != null){
					byte[] png = texture.EncodeToPNG();
					targetPath = Path.Combine(newPath, "New" + ".png");
					File.WriteAllBytes(targetPath, png);
				}
				if (jsonFile != null) {
					targetPath = Path.Combine(newPath, "New" + ".json");
					File.WriteAllText(targetPath, jsonFile);
				}
				// Clearing both means a repeated SaveData without a new capture returns early.
				texture = null;
				jsonFile = null;
				break;
			case FreezeSaving.Remote:
				break;
			case FreezeSaving.None:
				Debug.LogError ("Saving type is none");
				break;
		}
	}

	public bool GetFreezeStorage ()
	{
		DirectoryInfo dir = new DirectoryInfo(path);
		DirectoryInfo[] dirInfo = dir.GetDirectories();       
		foreach (DirectoryInfo directoryInfo in dirInfo){
			FileInfo[] fileInfo = directoryInfo.GetFiles();
			return fileInfo.Length > 0;
		}
		return false;
	}

	public void DeleteLocalData ()
	{
		// Frees the texture's memory and discards any unsaved capture.
		GameObject.Destroy (texture);
		texture = null;
		jsonFile = null;
	}

	public void GetItems (MonoBehaviour mono, Action<FreezeData> callback)
	{
		mono.StartCoroutine (GetItemsCoroutine (callback));
	}

	private System.Collections.IEnumerator GetItemsCoroutine (Action<FreezeData> callback)
	{
		// Waits one frame before touching the disk.
		yield return null;
		string tempPath = Path.Combine(Application.persistentDataPath, folder);
		DirectoryInfo dir = new DirectoryInfo(tempPath);

		Sprite sprite = null;
		JSONObject jsonFile = null;
		if (dir != null) {
			DirectoryInfo[] dirInfo = dir.GetDirectories ();
			// Walks every subfolder and keeps only the last .png and the last .json it meets.
			// Replaced sprite textures are destroyed to free memory, and other extensions log an
			// error.
			for (int i = 0; i < dirInfo.Length; i++) {
				string dirPath = Path.Combine(tempPath, dirInfo [i].Name);
				FileInfo[] fileInfo = dirInfo [i].GetFiles ();
				for (int j = 0; j < fileInfo.Length; j++) {
					string extension = fileInfo [j].Extension;
					string url = Path.Combine (dirPath, fileInfo [j].Name);
					switch (extension) {
						case ".png":
							if (sprite != null) {
								GameObject.Destroy (sprite.texture);
							}
							sprite = GetBackgroundPicture (url);
							break;
						case ".json":
							jsonFile = GetJsonObject (url);
							break;
						default:
							Debug.LogError ("Something went wrong reading the extension of the file");
							break;
					}
				}
			}
		}
		// CurrentFreezeData is only updated when a callback is given.
		if (callback != null) {
			callback.Invoke (currentFreezeData = new FreezeData (sprite, jsonFile));
		}
	}

	private Sprite GetBackgroundPicture (string url)
	{
		byte[] fileData = File.ReadAllBytes (url);
		// The 1×1 texture is a placeholder that LoadImage resizes to the image; the sprite pivot
		// is centred.
		var m_Texture = new Texture2D (1, 1);
		m_Texture.LoadImage (fileData);

		return Sprite.Create (m_Texture, new Rect (0, 0, m_Texture.width, m_Texture.height), new Vector2 (0.5f, 0.5f));
	}

	private JSONObject GetJsonObject (string url)
	{
		var fileData = File.ReadAllText (url);
		return JSONObject.Parse(fileData);
	}

	private void DeleteExistingItems ()
	{
		DirectoryInfo dir = new DirectoryInfo(path);
		DirectoryInfo[] dirInfo = dir.GetDirectories();       
		foreach (DirectoryInfo directoryInfo in dirInfo) {                    
			FileInfo[] fileInfo = directoryInfo.GetFiles();  
			// Files are removed first because DirectoryInfo.Delete() without the recursive flag
			// needs an empty folder.
			foreach (FileInfo info in fileInfo) {
				info.Delete ();
			}
			directoryInfo.Delete ();
		}
	}

	/// <summary>
	/// Generates the json.
	/// </summary>
	/// <returns>The json.</returns>
	/// <param name="modelTr">Model tr.</param>
	/// <param name="cameraTr">Camera tr.</param>
	/// <param name="projectionMatrix">Projection matrix.</param>
	private string GenerateJson (Transform modelTr, Transform cameraTr, Matrix4x4 projectionMatrix)
	{
		var jSON = new JSONObject();
		jSON.Add(CamPosition, cameraTr.position.ToString());
		jSON.Add(CamRotation, cameraTr.rotation.eulerAngles.ToString());
		jSON.Add(ModelPosition, modelTr.position.ToString());
		jSON.Add(ModelRotation, modelTr.rotation.eulerAngles.ToString());
		var jsonPM = new JSONArray ();
		// Index i is written as row i/4, column i%4, so i = 5 is [1,1], the element GetFOV reads;
		// the invariant culture matches FreezeData's parsing.
		for (int i = 0; i < 16; i++) {
			jsonPM.Add (projectionMatrix [i / 4, i % 4].ToString(CultureInfo.InvariantCulture));
		}
		jSON.Add(ProjectionMatrix, jsonPM);
		return jSON.ToString();
	}
}
