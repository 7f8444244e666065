using UnityEngine;
using System;

/// <summary>
/// Class used to set in "run time" components according to configuration of the app
/// </summary>
public class AppSpecific : MonoBehaviour
{
	[SerializeField]
	private GameObject tutorial;

    private Action onLevelLoaded = () => { };

    /// <summary>
    /// Used to know if there is an Environment scene for this app
    /// </summary>
    public bool Has3DARScene { get; private set; }


    private void Awake()
    {
        Helper.SetActiveWithCheck(tutorial, false);
    }

    /// <summary>
    /// Scans the config and sets the corresponding features of the app
    /// </summary>
    public void SetComponentsOnApp(ConfigSettings config)
    {
        Features features = config.features;

        bool useForcedTutorial = features.useForcedTutorial;

        SetTutorial(useForcedTutorial);

        Has3DARScene = features.use3D;
        SetAR3DScene(Has3DARScene);
    }

    private void OnLevelWasLoaded()
    {
        if (Application.loadedLevelName == "SDTechScene")
        {
            onLevelLoaded();
        }
    }

    /// <summary>
    /// Checks if the tutorial has been seen before or has to be configured to be always be shown
    /// </summary>
    /// <param name="useForcedTutorial"></param>
    private void SetTutorial(bool useForcedTutorial)
    {
        if (useForcedTutorial)
        {
            int haveSeenTut = PlayerPrefs.GetInt("Tutorial");

            if (haveSeenTut == 0)
            {
                gameObject.AddComponent<Tutorial>();
                return;
            }
        }

        Destroy(tutorial);
    }

    /// <summary>
    /// Adds a method that will removes the Scene3D objects once second level is loaded
    /// </summary>
    private void SetAR3DScene(bool has3DARScene)
    {
        if (has3DARScene) return;

        onLevelLoaded = RemoveItems;
    }

    /// <summary>
    /// Destroy all items that has Scene3D tag
    /// </summary>
    private void RemoveItems()
    {
        GameObject[] objects3D = GameObject.FindGameObjectsWithTag("Scene3D");

        for (int i = 0; i < objects3D.Length; i++)
        {
            Destroy(objects3D[i]);
        }
    }
}

/// <summary>
/// Predicate EventArg
/// </summary>
public class PredicateEventArg : System.EventArgs
{
    public bool value = false;

    public PredicateEventArg(bool value)
    {
        this.value = value;
    }
}
