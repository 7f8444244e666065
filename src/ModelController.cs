/*
 * Initialize must run first: it finds Container and subscribes to the UI's reset event and the
 * download controller's model-ready event, and OnDestroy removes both. When a model is ready, the
 * container's local pose is recorded, and a reset restores it. Init destroys the container's
 * children and empties both dictionaries, which other code fills through the public getters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the parts of the current product (children of Container) and puts the container back on reset
/// </summary>
[DisallowMultipleComponent]
public class ModelController : MonoBehaviour
{
    [SerializeField]
    private Material defaultShadowMaterial;
    [SerializeField]
    private Material lightShadowMaterial;

    private Dictionary<string, GameObject> modelDict = new Dictionary<string, GameObject>();
    private Dictionary<GameObject, TextureStorage[]> textureDict = new Dictionary<GameObject, TextureStorage[]>();

    private Transform container;
    private Vector3 readyPosition;
    private Quaternion readyRotation = Quaternion.identity;
    private Vector3 readyScale = Vector3.one;

    private UIController uiController;
    private DownloadController downloadController;

    public Model[] Models { get; set; }
    public float ModelScale { get; set; }
    public float OffsetPosY { get; set; }

    public Dictionary<string, GameObject> ModelDict
    {
        get { return modelDict; }
    }

    public Dictionary<GameObject, TextureStorage[]> TextureDict
    {
        get { return textureDict; }
    }

    public void Initialize(AppController controller, GameObject ui)
    {
        // transform.Find searches direct children only, by exact name.
        container = transform.Find("Container");

        uiController = ui.GetComponent<UIController>();
        if (uiController != null)
        {
            // Subscribing only when the component exists makes the null checks in OnDestroy match
            // it.
            uiController.OnResetTransform += HandleOnResetTransform;
        }

        downloadController = controller.GetComponent<DownloadController>();
        if (downloadController != null)
        {
            downloadController.OnModelReady += HandleOnModelReady;
        }
    }

    void OnDestroy()
    {
        if (uiController != null)
        {
            uiController.OnResetTransform -= HandleOnResetTransform;
            uiController = null;
        }

        if (downloadController != null)
        {
            downloadController.OnModelReady -= HandleOnModelReady;
            downloadController = null;
        }
    }

    /// <summary>
    /// Removes the parts of the previous product
    /// </summary>
    public void Init()
    {
        foreach (Transform child in container)
        {
            // Destroy takes effect at the end of the frame, so later code in this frame still sees
            // these children under the container.
            Destroy(child.gameObject);
        }
        modelDict.Clear();
        textureDict.Clear();
    }

    public Material GetDefaultShadowMaterial()
    {
        // Each call creates a new Material copy, so every caller gets its own instance.
        return Instantiate(defaultShadowMaterial);
    }

    public Material GetLightShadowMaterial()
    {
        return Instantiate(lightShadowMaterial);
    }

    private void HandleOnModelReady(object sender, ModelReadyEventArg mrea)
    {
        // the pose given by the download is the one the reset goes back to
        readyPosition = container.localPosition;
        readyRotation = container.localRotation;
        readyScale = container.localScale;
    }

    private void HandleOnResetTransform(object sender, EventArgs e)
    {
        // Before any model-ready event this applies the field defaults: zero position, identity
        // rotation and unit scale.
        container.localPosition = readyPosition;
        container.localRotation = readyRotation;
        container.localScale = readyScale;
    }
}
