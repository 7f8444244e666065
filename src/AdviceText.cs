/*
 * Shows a scan-advice message and hides it depending on marker tracking, model readiness and app
 * state. Tracking events set an isTracking flag that HandleOnModelReady reads, while the other
 * handlers check the static DownloadController.ModelReady. SetFromAppConfig fills the three labels
 * from config with fallback texts, so it should run before any handler shows those labels.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

using MiniJSON;

/// <summary>
/// Advice text.
/// Should be at: Canvas->MainUI->AdviceText
///     -> pointing out that user needs to to scan marker in order to
///        see 3D model
/// </summary>
public class AdviceText : MonoBehaviour , ISetFromConfig
{
    // references
    [SerializeField]
    private Text text;
    [SerializeField]
    private AppStateMachine appState;

    // helpers
    private bool isTracking;

    public string ScanAdviceLabel { get; private set; } // subject to config settings
    public string MiniModeLabel { get; private set; } // subject to config settings
    public string ScanSuccess { get; private set; } // subject to config settings

    #region EVENT HANDLING

    public void HandleOnTrackingFound()
    {
        isTracking = true;

        if (DownloadController.ModelReady)
        {
            text.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the text without changing its content, so whichever message was last set appears
    /// again.
    /// </summary>
    public void HandleOnTrackingLost()
    {
        isTracking = false;
        text.gameObject.SetActive(true);
    }

    public void SetScan()
    {
        if (DownloadController.ModelReady)
        {
            text.gameObject.SetActive(true);
            text.text = ScanAdviceLabel;
        }
    }

    /// <summary>
    /// The advice is hidden while a marker is tracked, or in freeze or 3D view, where no scan is
    /// needed; otherwise the scan label is shown.
    /// </summary>
    public void HandleOnModelReady()
    {
        AppStateMachine.AppState state = (AppStateMachine.AppState) appState.CurrentState;

        if (isTracking || state == AppStateMachine.AppState.FreezeView || state == AppStateMachine.AppState.Scene3D)
        {
            text.gameObject.SetActive(false);
        }
        else
        {
            text.gameObject.SetActive(true);
            text.text = ScanAdviceLabel;
        }
       
    }

    public void HandleOnQuit()
    {
        isTracking = false;
    }

    public void SetText(string newText)
    {
        // Null leaves the current text as it is, but an empty string still clears it.
        if (newText == null) { return; }
        text.text = newText;
    }

    /// <summary>
    /// Once the model is ready the message is hidden; before that the loading text is shown
    /// instead.
    /// </summary>
    public void SetScanSuccessText()
    {
        if (DownloadController.ModelReady)
        {
            text.gameObject.SetActive(false);
        }
        else
        {
            text.gameObject.SetActive(true);
            text.text = ScanSuccess;
        }
    }
    #endregion EVENT HANDLING

    #region ISetFromConfig implementation

    public void SetFromAppConfig(ConfigSettings config)
    {
        // For this one application name the label is reset to empty, so the default below is used
        // unless the config supplies a scan message.
        if (Singleton<AppController>.Instance.ApplicationName == "JalrovexApp")
        {
            ScanAdviceLabel = string.Empty;
        }

        Labels labels = config.labels;
        if (labels == null)
        {
            return;
        }

        string scanmessage = labels.scanmessage; // dynamic config

        if (scanmessage != null)
        {
            // Underscores become line breaks: "Scan_the marker" is shown as "Scan" and "the
            // marker" on two lines.
            string[] tokens = scanmessage.Split('_');
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < tokens.Length; ++i)
            {
                if (i > 0)
                {
                    sb.Append("\n");
                }
                sb.Append(tokens[i]);
            }
            ScanAdviceLabel = sb.ToString();
        }

        // If the config gave no message, the label keeps any value from an earlier call and falls
        // back to the default only when that value is empty.
        if (String.IsNullOrEmpty(ScanAdviceLabel))
        {
            ScanAdviceLabel = "Scan the marker";
        }

        ScanSuccess = labels.markerfoundtext; // dynamic config
        if (String.IsNullOrEmpty(ScanSuccess))
        {
            ScanSuccess = "Model is loading";
        }

        text.text = ScanAdviceLabel;

        string miniModeMessage = labels.minimodetext;
        MiniModeLabel = string.IsNullOrEmpty(miniModeMessage) ? "You are too close" : miniModeMessage;
    }
    #endregion
}
