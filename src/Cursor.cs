/*
 * Keeps this cursor object pinned to whichever button transform is assigned, copying that button's
 * world position every frame. On start it subscribes to the app state machine's quit event, which
 * destroys the cursor, and to the swatch's UI switch event, whose predicate value shows or hides
 * it. Both subscriptions are removed in OnDestroy. Any scene load hides the cursor.
 */
using UnityEngine;
using Vuforia;

public class Cursor : MonoBehaviour
{
    private AppStateMachine appState;

    private ISwatch swatch;

    public Vector3 position;

    public Transform CurrentButtonTransform { get; set; }

    void Start()
    {
        GameObject go = Singleton<AppController>.Instance.gameObject;
        GameObject uicontrollerGo = Singleton<AppController>.Instance.UIControllerGameObject;

        if (go != null)
        {
            appState = go.GetComponent<AppStateMachine>();
            if (appState != null)
            {
                appState.OnQuit.AddListener(HandleOnQuit);
            }

            this.swatch = uicontrollerGo.GetComponent(typeof(ISwatch)) as ISwatch;
            if (this.swatch != null)
            {
                this.swatch.OnUISwitch += this.HandleOnSwitch;
            }
        }
    }

    void OnDestroy()
    {
        if (this.swatch != null)
        {
            this.swatch.OnUISwitch -= this.HandleOnSwitch;
            this.swatch = null;
        }

        if (appState != null)
        {
            appState.OnQuit.RemoveListener(HandleOnQuit);
            appState = null;
        }
    }

    public void HandleOnQuit()
    {
        // Unity's overloaded null check is false once this object is destroyed, so a late quit
        // event does nothing.
        if (this != null)
        {
            GameObject.Destroy(gameObject);
        }
    }

    void OnLevelWasLoaded()
    {
        Helper.SetActiveWithCheck(gameObject, false);
    }

    void LateUpdate()
    {
        if (CurrentButtonTransform == null)
        {
            return;
        }
        // Done in LateUpdate so the button has already moved this frame; the public position field
        // mirrors the result.
        this.transform.position = position = CurrentButtonTransform.position;
    }

    private void HandleOnSwitch(object sender, PredicateEventArg usea)
    {
        Helper.SetActiveWithCheck(gameObject, usea.value);
    }
}
