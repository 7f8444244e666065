/*
 * Holds a saved freeze picture with its JSON metadata and derives camera values from the
 * projection matrix stored in that JSON.
 */
using JSON;
using System;
using System.Globalization;

using UnityEngine;

/// <summary>
/// Gets texture from Gallery or json files within the stored location on device.
/// </summary>
public class FreezeData
{
	public FreezeData (Sprite sprite, JSONObject json)
	{
		Picture = sprite;
		Json = json;
	}

	public Sprite Picture{ get; private set; }

	public JSONObject Json{ get; private set; }

	public float GetFOV ()
	{
		float fov = 0;
		try {
			// Vertical field of view is 2·atan(1/m[1,1]) in degrees, so m[1,1] = 1 gives 90; any
			// exception leaves 0.
			fov = Mathf.Atan(1 / GetMatrix4x4()[1, 1]) * 2 * Mathf.Rad2Deg;
		} catch (Exception) {}
		return fov;
	}

	public Matrix4x4 GetMatrix4x4 ()
	{
		var matrix4x4 = new Matrix4x4();
		JSONArray json = Json.GetArray (FreezeView.ProjectionMatrix);
		int index = 0;
		for (int i = 0; i < 4; i++) {
			for (int j = 0; j < 4; j++) {
				// A failed parse leaves that element 0 but still advances index, keeping later
				// values in row-major order.
				try {
					matrix4x4[i, j] = float.Parse (json [index].Str, CultureInfo.InvariantCulture);
				} catch (Exception) {}
				index ++;
			}
		}
		return matrix4x4;
	}
}
