/*
 * Runs the app's AR flows end to end. Each test starts the app in a fresh data folder, sends
 * catalogue actions through UniWebViewHost, and plays the device side through VuforiaHost and
 * Host.Click on named objects. Checks read AppController's state, which named objects exist, and
 * the captured console text. Device calls that return false until the app is ready sit inside
 * App.Until, so they are retried.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;
using S = AppStateMachine.AppState;

// The product in AR: scan, markers, cloud matches, snapshot and the freeze view; what the app prints goes to log.
[Collection("server")]
public class ArTests : IDisposable
{
    /// <summary>
    /// Console.SetOut is process-wide, so the original writer is put back in Dispose; otherwise
    /// later tests would keep writing into this log.
    /// </summary>
    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();

    public ArTests() { Console.SetOut(log); }
    public void Dispose() { Console.SetOut(console); }

    static S State { get { return AppController.Instance.CurrentState; } }
    /// <summary>
    /// Unity's GameObject.Find returns only active objects, so an object that exists but is
    /// inactive counts as not shown.
    /// </summary>
    static bool Shown(string name) { return GameObject.Find(name) != null; }

    /// <summary>
    /// The action is spliced into the JSON unescaped, so callers close the action string themselves
    /// to add keys: Page("view_ar\",\"id\":\"chair") sends
    /// {"v2":1,"action":"view_ar","id":"chair"}.
    /// </summary>
    static void Page(string action)
    {
        App.Until(() => UnityEngine.Object.FindObjectOfType<TutorialScreen>().HasTutorialScreen);
        UniWebViewHost.Input("uniwebview://webviewopened");
        App.Page("{\"v2\":1,\"action\":\"" + action + "\"}");
    }

    // view_ar of the chair, past the intro tutorial, until the scan button shows
    static void Scan()
    {
        Page("view_ar\",\"id\":\"chair");
        // Both conditions must hold at once, because the tutorial state alone does not mean the
        // chair's model has finished downloading.
        App.Until(() => State == S.TutorialAR && DownloadController.ModelReady);
        Assert.NotNull(App.Find<Image>("AppController/EdgeUI/TutorialScreen/TutorialImage").sprite);
        Assert.True(Host.Click("TutorialSkipBtn"));
        App.Until(() => Shown("ScanBtn"));
    }

    static void Back()
    {
        Assert.True(Host.Click("BackBtn"));
        App.Until(() => Application.loadedLevelName == AppController.DiscoverSceneName);
    }

    /// <summary>
    /// Scanning and showing the product are opposite layouts: while scanning, the advice text
    /// shows, the camera button is absent and the colour button cannot be pressed; in SceneAR all
    /// three flip.
    /// </summary>
    static void AssertScanUI(bool scan)
    {
        Assert.Equal(scan ? S.ScanAR : S.SceneAR, State);
        Assert.Equal(scan, Shown("AdviceText"));
        Assert.Equal(!scan, Shown("CameraBtn"));
        Assert.Equal(!scan, App.Find<Button>("AppController/EdgeUI/BottomUI/CentralButtons/Layout/ColorBtn").interactable);
    }

    [Fact]
    public void ScanThenAMarkerLostAndFoundGoesBetweenScanAndTheProduct()
    {
        App.Start();
        Scan();
        AssertScanUI(true);
        Assert.Equal("Point the camera\nat the marker", App.Find<Text>("AppController/EdgeUI/AdviceText").text);
        // The values follow ImageTargetBuilder.FrameQuality, so 0 is FRAME_QUALITY_LOW and 2 is
        // FRAME_QUALITY_HIGH: the scan is refused at low quality and taken at high.
        Assert.True(VuforiaHost.FrameQuality(0));
        Assert.False(Host.Click("ScanBtn"));
        Assert.True(VuforiaHost.FrameQuality(2));
        Assert.True(Host.Click("ScanBtn"));
        AssertScanUI(false);
        App.Until(() => Shown("UserDefinedTarget-1"));
        // Lost and Found with null act on the newest live trackable in an active data set, which
        // here is the target the scan just built.
        Assert.True(VuforiaHost.Lost(null));
        AssertScanUI(true);
        Assert.True(VuforiaHost.Found(null));
        AssertScanUI(false);
        for (int i = 2; i <= 6; i++)
        {
            Assert.True(VuforiaHost.Lost(null));
            // FrameQuality sits inside the wait because it returns false while the AR camera is
            // off.
            App.Until(() => Shown("ScanBtn") && VuforiaHost.FrameQuality(2));
            Assert.True(Host.Click("ScanBtn"));
            // The lambda captures the loop variable i, but it is only evaluated within its own
            // iteration.
            App.Until(() => Shown("UserDefinedTarget-" + i));
        }
        Assert.False(Shown("UserDefinedTarget-1"), "the sixth target replaces the oldest");
    }

    [Fact]
    public void TheIntroTutorialShowsOnceHelpReturnsToTheScanAndADownloadedMarkerShowsTheProduct()
    {
        App.Start();
        Scan();
        Back();
        // This second view_ar is expected to reach ScanAR without passing through TutorialAR, so
        // the intro tutorial is not shown again.
        Page("view_ar\",\"id\":\"lamp");
        // && short-circuits, so HelpBtn is clicked only once ScanAR is reached.
        App.Until(() => State == S.ScanAR && Host.Click("HelpBtn"));
        Assert.Equal(S.HelpScreen, State);
        Assert.True(Host.Click("HelpCloseBtn"));
        Assert.Equal(S.ScanAR, State);
        // Found returns false until the camera is on and a trackable named JalrovexMarker exists
        // in an active data set, so it is retried until the downloaded marker loads.
        App.Until(() => VuforiaHost.Found("JalrovexMarker"));
        Assert.Equal(S.SceneAR, State);
    }

    [Fact]
    public void ACloudMatchDownloadsItsProductAndATrialMarkerGoesThroughTheTrialController()
    {
        App.Start();
        Page("scan");
        // CloudMatch returns false until the camera is on and cloud recognition runs; the metadata
        // "chair" is expected to open the Oslo Chair.
        App.Until(() => VuforiaHost.CloudMatch("t1", "Chair", "chair"));
        App.Until(() => DownloadController.ModelReady && AppController.Instance.ProductGameObject.name == "Oslo Chair");
        Back();
        Page("scan");
        // The first trial marker id with empty metadata must yield the Trial Cube, whose Container
        // holds exactly one child named cube.
        App.Until(() => VuforiaHost.CloudMatch(TrialController.Instance.TrialMarkerIDs[0], "Trial", ""));
        App.Until(() => DownloadController.ModelReady && AppController.Instance.ProductGameObject.name == "Trial Cube");
        Assert.Single(AppController.Instance.ProductGameObject.transform.Find("Container").Cast<Transform>(), t => t.name == "cube");
    }

    [Fact]
    public void ASnapshotSavedInSharingIsWhatViewFreezeSetsThe3DCameraFrom()
    {
        App.Start();
        Scan();
        Assert.True(Host.Click("ScanBtn"));
        Transform arCamera = GameObject.Find("ARCamera").transform;
        // The AR camera's pose and field of view after scanning are what the freeze view later has
        // to restore.
        Vector3 position = arCamera.position, rotation = arCamera.rotation.eulerAngles;
        float fov = arCamera.GetComponentInChildren<Camera>().fieldOfView;
        Assert.True(Host.Click("CameraBtn"));
        App.Until(() => Shown("SnapshotImage") && Directory.GetFiles(Path.Combine(Application.persistentDataPath, "FreezeStorage"), "*", SearchOption.AllDirectories).Length == 2);
        Assert.True(Host.Click("ShareBtn"));
        Assert.Contains("[native] share message=See it in my room with Jalrovex url= image=" + ScreenshotHandle.LastSnapshotPath, log.ToString());
        Assert.True(Host.Click("BackBtn"));
        Assert.Equal(S.SceneAR, State);
        Assert.True(Shown("AppController/Oslo Chair/Container"));
        Back();
        Page("view_freeze\",\"id\":\"chair");
        App.Until(() => State == S.FreezeView && Shown("FreezeCamera(Clone)"));
        Camera camera = App.Find<Camera>("3DCamera");
        // Poses are compared as formatted strings, so differences below Vector3.ToString's printed
        // precision still pass.
        Assert.Equal(position.ToString(), camera.transform.position.ToString());
        Assert.Equal(rotation.ToString(), camera.transform.rotation.eulerAngles.ToString());
        Assert.Equal(fov, camera.fieldOfView, 3);
        Assert.NotNull(GameObject.Find("FreezeCamera(Clone)").GetComponentInChildren<SpriteRenderer>().sprite);
    }

    [Fact]
    public void ViewFreezeWithNoSnapshotOpensARWithTheFreezeFailMessage()
    {
        // A new data folder holds no snapshot, so view_freeze falls back to the AR tutorial with
        // the FreezeIssue message over it.
        App.Start();
        Page("view_freeze\",\"id\":\"chair");
        App.Until(() => State == S.TutorialAR && Shown("FreezeIssue"));
        Assert.NotNull(App.Find<Image>("AppController/EdgeUI/FreezeIssue").sprite);
        Assert.True(Host.Click("FreezeIssueCloseBtn"));
        Assert.False(Shown("FreezeIssue"));
    }
}
