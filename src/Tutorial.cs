using UnityEngine;

/// <summary>
/// The forced tutorial: shown in the product scene until it has been seen
/// </summary>
public class Tutorial : MonoBehaviour
{
    private GameObject tutorial;
    private bool shown;

    void Awake()
    {
        Transform tut = Singleton<AppController>.Instance.UIControllerGameObject.transform.Find("Tutorial");
        if (tut != null) tutorial = tut.gameObject;
    }

    void OnLevelWasLoaded()
    {
        if (Application.loadedLevelName == AppController.TechSceneName)
        {
            shown = Helper.SetActiveWithCheck(tutorial, true, "Tutorial");
        }
    }

    void Update()
    {
        // closed by its button or by leaving the scene: seen
        if (shown && (tutorial == null || !tutorial.activeSelf))
        {
            PlayerPrefs.SetInt("Tutorial", 1);
            Destroy(this);
        }
    }
}
