using System;
using System.Collections.Generic;
using System.Globalization;
using JSON;
using UnityEngine;

/// <summary>
/// Small tools shared by the app's scripts
/// </summary>
public static class Helper
{
    /// <summary>
    /// Sets the object active or inactive; false (and a warning with the name) when it is missing
    /// </summary>
    public static bool SetActiveWithCheck(this GameObject obj, bool value, string name = null)
    {
        if (obj == null)
        {
            Debug.LogWarning("SetActiveWithCheck: missing object " + (name ?? "(no name)"));
            return false;
        }
        obj.SetActive(value);
        return true;
    }

    public static T[] ConvertToArray<T>(Component[] components)
    {
        T[] result = new T[components.Length];
        for (int i = 0; i < components.Length; i++)
        {
            result[i] = (T)(object)components[i];
        }
        return result;
    }

    /// <summary>
    /// Reads "Key: Value" lines
    /// </summary>
    public static Dictionary<string, string> ParseInfoFile(string text)
    {
        Dictionary<string, string> info = new Dictionary<string, string>();
        string[] lines = text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines)
        {
            int colon = line.IndexOf(':');
            if (colon > 0)
            {
                info[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
        }
        return info;
    }

    /// <summary>
    /// Fits a BoxCollider on the object around its children's renderers, in the object's local space
    /// </summary>
    public static BoxCollider FitColliderToChildren(GameObject obj)
    {
        BoxCollider box = obj.GetComponent<BoxCollider>();
        if (box == null)
        {
            box = obj.AddComponent<BoxCollider>();
        }

        Transform transform = obj.transform;
        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
        Bounds local = new Bounds();
        bool first = true;
        foreach (Renderer renderer in renderers)
        {
            Bounds world = renderer.bounds;
            Vector3 min = world.min;
            Vector3 max = world.max;
            for (int corner = 0; corner < 8; corner++)
            {
                Vector3 point = new Vector3((corner & 1) == 0 ? min.x : max.x, (corner & 2) == 0 ? min.y : max.y, (corner & 4) == 0 ? min.z : max.z);
                point = transform.InverseTransformPoint(point);
                if (first)
                {
                    local = new Bounds(point, Vector3.zero);
                    first = false;
                }
                else
                {
                    local.Encapsulate(point);
                }
            }
        }

        box.center = local.center;
        box.size = local.size;
        return box;
    }

    /// <summary>
    /// A tablet's screen is squarer than a phone's (4:3 against 3:2 or longer)
    /// </summary>
    public static bool IsPad
    {
        get
        {
            float longSide = Mathf.Max(Screen.width, Screen.height);
            float shortSide = Mathf.Min(Screen.width, Screen.height);
            return longSide / shortSide < 1.45f;
        }
    }

    public static void CheckReference(object obj, string name)
    {
        // a destroyed Unity object is missing too
        if (obj == null || (obj is UnityEngine.Object && (UnityEngine.Object)obj == null))
        {
            Debug.LogError("Missing reference: " + name);
        }
    }

    /// <summary>
    /// Reads a Vector3 written by Vector3.ToString(), e.g. "(1.0, 2.0, 3.0)"; zero when absent or unreadable
    /// </summary>
    public static Vector3 ConvertJsonKeyToVector3(JSONObject json, string key)
    {
        string text = json != null ? json.GetString(key) : null;
        if (text != null)
        {
            string[] parts = text.Trim().TrimStart('(').TrimEnd(')').Split(',');
            float x, y, z;
            if (parts.Length == 3
                && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
            {
                return new Vector3(x, y, z);
            }
        }
        Debug.LogError("No Vector3 under " + key + ": " + text);
        return Vector3.zero;
    }
}
