using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System.Text;

/// <summary>
/// Class that contains all messages sent to WebBridge for analytical purposes
/// </summary>
public class Analytics : MonoBehaviour
{
    /// <summary>
    /// Shared by every Analytics instance. Until Init runs, webViewController stays null and every
    /// SendAnalytic call returns false without sending.
    /// </summary>
    private static WebViewController webViewController = null;

    private static AppStateMachine appState;
    private static string prodId;
    /// <summary>
    /// Limits move_ar to once per AR session. The flag is cleared on entering the AR tech scene and
    /// on quit.
    /// </summary>
    private static bool hasBeenSent = false;

    /// <summary>
    /// Sets the variables for later use on analytics class.
    /// </summary>
    /// <param name="newViewController">Webviewer controller to be injected.</param>
    /// <param name="newAppstate">AppstateMachine to be injected.</param>
	public static void Init(WebViewController newViewController, AppStateMachine newAppstate)
    {
        webViewController = newViewController;
        appState = newAppstate;
    }

    /// <summary>
    /// Masgge sent to WebBridge when a share is sent to a social media or email.
    /// </summary>
    public void HandleOnSharing ()
    {
        SendAnalytic("share_ar", new string[] { "prodId" }, new object[] { prodId });
    }

    /// <summary>
    /// Method that sends a message to WebBridge when the user enters the scanning scene.
    /// </summary>
    public void HandleOnEnterScan ()
    {
        SendAnalytic("scan_ar", new string[] { "prodId" }, new object[] { prodId });
    }

    /// <summary>
    /// Method that sends a message to WebBridge when an AR scene is ready to be used (Checkbox).
    /// </summary>
    public void HandleOnEnterARTechScene ()
    {
        hasBeenSent = false;
        SendAnalytic("using_ar", new string[] { "prodId" }, new object[] { prodId });
    }

    /// <summary>
    /// Method that sends a message to WebBridge when the Scan Button is pressed.
    /// </summary>
    public void HandleOnScan ()
    {
        int quality = Singleton<AppController>.Instance.UIControllerGameObject.GetComponent<UIController>().MarkerQuality;

        SendAnalytic("pressed_scan", new string[] { "prodId", "quality" }, new object[] { prodId, quality });
    }

    /// <summary>
    /// Method that sends a message to WebBridge when the user has done a snapshot.
    /// </summary>
    public void HandleOnSnapshot ()
    {
        SendAnalytic("picture_taken", new string[] { "prodId" }, new object[] { prodId });
    }

    /// <summary>
    /// Method that sends a message to WebBridge when the user quits
    /// the current use of AR or 3dview.
    /// </summary>
    public void HandleOnQuit ()
    {
        string lastState = appState.PreviousState.ToString();

        // Reports the previous state, while move_ar reports the current one.
        SendAnalytic("close_ar", new string[] { "scene" }, new object[] {lastState });

        // Cleared after close_ar is built, so events before the next assignment carry a null
        // prodId.
        prodId = null;
        hasBeenSent = false;
    }

    /// <summary>
    /// Method that sends a message to WebBridge when the user moves or rotates 
    /// the product after having put it the first time.
    /// </summary>
    public void HandleOnMovementStarted ()
    {
        if (hasBeenSent) return;

        hasBeenSent = true;

        string lastState = appState.CurrentState.ToString();

        SendAnalytic("move_ar", new string[] { "scene", "prodId" }, new object[] { lastState, prodId });
    }

    /// <summary>
    /// Method that sends a message to WebBridge when the product is set on the environment.
    /// </summary>
    public void HandleOnModelReady()
    {
        // Sends the product GameObject's name rather than prodId. Throws if ProductGameObject is
        // null.
        SendAnalytic("loaded_3d", new string[] { "prodId" }, new object[] { Singleton<AppController>.Instance.ProductGameObject.name });
    }

    /// <summary>
    /// Sends an analytic to the web bridge with the data given.
    /// If the webviewer has not been injected it won't do anything.
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="eventData"></param>
    /// <returns></returns>
    public static bool SendAnalytic(string eventName, IDictionary<string, object> eventData)
    {
        if (webViewController == null)
            return false;

        // Keys and values are copied separately. Pairs stay matched only because Keys and Values
        // enumerate in the same order, as Dictionary does.
        string[] keys = new string[eventData.Keys.Count];
        eventData.Keys.CopyTo(keys, 0);

        object[] values = new object[eventData.Values.Count];
        eventData.Values.CopyTo(values, 0);

        return SendAnalytic(eventName, keys, values);
    }

    /// <summary>
    /// Sends an analytic to the web bridge with the data given.
    /// If the webviewer has not been injected it won't do anything.
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="eventData"></param>
    /// <returns></returns>
    public static bool SendAnalytic(string eventName, string[] key = null, object[] value = null)
    {
        if (webViewController == null)
            return false;

        //Si el número de datos es 0 no enviar datos
        string json = null;

        // Null or empty arrays send the event name alone, e.g. engagement.track("scan_ar");
        if (key != null
            && value != null
            && key.Length > 0)
        {
            // Mismatched lengths send nothing and return false.
            if (key.Length != value.Length) return false;

            // Transform from key and value to Dictionary
            int length = key.Length;

            Dictionary<string, object> eventData = new Dictionary<string, object>();

            for (int i = 0; i < length; i++)
            {
                // Add throws on a duplicate or null key.
                eventData.Add(key[i], value[i]);
            }

            json = Json.Serialize(eventData);
        }

        // eventName is inserted without escaping, so it must not contain a double quote or
        // backslash. Example: engagement.track("pressed_scan",{"prodId":"p1","quality":2});
        StringBuilder sb = new StringBuilder("engagement.track(\"");
        sb.Append(eventName);
        sb.Append("\"");

        if (json != null)
        {
            sb.Append(",");
            sb.Append(json);
        }

        sb.Append(");");

        string completeEvent = sb.ToString();
        webViewController.EvaluatingJS(completeEvent);

        // True means the script was handed to the web view, not that it ran.
        return true;
    }
}
