/// <summary>
/// Hides game objects by parenting them under a cached scene object named "Container" and
/// deactivating them, and adds textured mesh renderers. ResetContainer must run before
/// DestroyObject to fill the cache; RemoveContainer clears it.
/// </summary>
public static class Extension {

    static UnityEngine.Transform container = null;

    public static void RemoveContainer()
    {
        container = null;
    }

    public static void ResetContainer()
    {
        if (container == null)
        {
            // GameObject.Find returns null when no active object has this name, so reading
            // transform then throws.
            container = UnityEngine.GameObject.Find("Container").transform;
        }

    }
    public static void DestroyObject( this UnityEngine.GameObject obj )
    {
        // While the cache is null, this moves the object to the scene root.
        obj.transform.parent = container; 
        obj.SetActive(false);
    }
    public static void SetMeshRenderer(this UnityEngine.GameObject obj, UnityEngine.Material material, UnityEngine.Texture texture)
    {
        // This changes the texture for every renderer sharing this material.
        material.mainTexture = texture;
        obj.AddComponent<UnityEngine.MeshRenderer>().sharedMaterial = material;
    }
}
