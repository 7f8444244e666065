/*
 * Shows or hides loading indicators when the tech scene loads, depending on the scene type chosen
 * through SetLoadingButton.
 */
using System;
using UnityEngine;
public class LoadingButton : MonoBehaviour
{
    /// <summary>
    /// Starts as a no-op, so loading the tech scene before SetLoadingButton changes nothing.
    /// </summary>
    System.Action onLevelLoaded = () => { return; };

    void Awake()
    {
        DisplayLoading(false);
    }

    void OnLevelWasLoaded()
    {
        if (Application.loadedLevelName == AppController.TechSceneName)
        {
            if (onLevelLoaded != null)
            {
                onLevelLoaded();
            }
        }
    }

    public void SetLoadingButton(bool has3DARScene)
    {
        // True shows the indicators once the tech scene loads; false hides them.
        onLevelLoaded = has3DARScene ? OnLevelLoaded3DAR : (Action)OnLevelLoadedAR;
    }

    void OnLevelLoaded3DAR()
    {
        DisplayLoading(true);
    }

    void OnLevelLoadedAR()
    {
        DisplayLoading(false);
    }

    public void DisplayLoading(bool value)
    {

        // Iterating a Transform visits only direct children, not deeper descendants.
        foreach (Transform item in transform)
        {
            Helper.SetActiveWithCheck(item.gameObject, value);
        }

    }
}
