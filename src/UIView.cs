/*
 * Switches which canvas objects are visible as the app moves between states. Initialize sets the
 * starting layout, with only the splash shown among the objects it handles, and caches the scan
 * button's image. SetFromConfig then picks the object used as the focus indicator and destroys the
 * objects that the chosen marker mode does not use. Each state method (SetScan, SetRealView,
 * Set3DView, SetTutorial, SetHelp, SetFreezeView) calls SetEntryScene for a shared base layout and
 * then adjusts from it. The focus field stays unassigned until SetFromConfig runs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Component that controls the visibility of the canvas objects
/// </summary>
[DisallowMultipleComponent]
public class UIView : MonoBehaviour
{
    /// <summary>
    /// Read-only access to the serialized reset-transform button object for other components.
    /// </summary>
    public GameObject ResetTransformButton { get { return resetTransformBtn; } }

    [SerializeField]
    private GameObject titleAdvice;

    [SerializeField]
    private GameObject bgTransparent;

    [SerializeField]
    private GameObject tutorialScreen;

    [SerializeField]
    private GameObject corners;

    [SerializeField]
    private GameObject splash;

    [SerializeField]
    private GameObject resetTransformBtn;

    [SerializeField]
    private AdviceText adviceText;

    [SerializeField]
    private GameObject snapshotObject;

    [SerializeField]
    private GameObject back;

    [SerializeField]
    private GameObject scanBtn;

    [SerializeField]
    private GameObject tutorial;

    [SerializeField]
    private GameObject bottomUI;

    [SerializeField]
    private CentralButtonController centralBtn;

    [SerializeField]
    private GameObject topGradient;

    /// <summary>
    /// Not serialized; both branches of SetFromConfig set it to the corners object, so later
    /// toggles of focus act on corners.
    /// </summary>
    private GameObject focus;

    [SerializeField]
    private IssueMessage issueMessage;

    [SerializeField]
    private TutorialScreen tutorialScreenComponent;

    [SerializeField]
    private GameObject rotationCanvas;

    /// <summary>
    /// Filled in Initialize; SetScanBtnColor does nothing while it is still null.
    /// </summary>
    Image scanBtnImage;

    [SerializeField]
    private GameObject bottomLeft;

    [SerializeField]
    private GameObject bottomRight;

    [SerializeField]
    private Text tutText;

    [SerializeField]
    private GameObject logoProductName;


    public void Initialize()
    {
        Helper.SetActiveWithCheck(titleAdvice      ,false  , "TitleAdvice");
        Helper.SetActiveWithCheck(bgTransparent    ,false  , "TransparentBG");
        Helper.SetActiveWithCheck(tutorialScreen   ,false  , "TutorialScreen");
        Helper.SetActiveWithCheck(corners          ,false  , "Corners");
        Helper.SetActiveWithCheck(splash           ,true   , "Splash");
        Helper.SetActiveWithCheck(resetTransformBtn,false  , "ResetTransformBtn");
        Helper.SetActiveWithCheck(snapshotObject   ,false  , "SnapShotState");
        Helper.SetActiveWithCheck(back             ,false  , "BackBtn");
        Helper.SetActiveWithCheck(bottomUI         ,false  , "BottomUI");


        // The image is cached here, on the line before the scan button is deactivated.
        scanBtnImage = scanBtn.GetComponent<Image>();

        Helper.SetActiveWithCheck(scanBtn      , false  , "ScanBtn");
        Helper.SetActiveWithCheck(topGradient  , false  , "TopGradient");


        Helper.SetActiveWithCheck(issueMessage.gameObject, false);

        // A child named "Tutorial", when found, replaces the serialized tutorial reference;
        // otherwise the serialized value stays.
        Transform tut = transform.Find("Tutorial");

        if (tut != null) tutorial = tut.gameObject;

    }

    public void HandleOnProductRequest(WebViewController.View view)
    {
        centralBtn.HandleOnProductRequest(view);
    }

    public void HandleOnMiniMode (bool value)
    {
        Helper.SetActiveWithCheck(titleAdvice, value);
        if (value)
            adviceText.SetText(adviceText.MiniModeLabel);
    }

    
    /// <summary>
    /// Hides every panel this view manages, including the issue message and the rotation canvas.
    /// </summary>
    public void SetDiscover(string str)
    {
        
        Helper.SetActiveWithCheck(tutorialScreen  ,false);
        Helper.SetActiveWithCheck(bgTransparent   ,false);
        Helper.SetActiveWithCheck(bottomUI        ,false);
        Helper.SetActiveWithCheck(snapshotObject  ,false);
        Helper.SetActiveWithCheck(titleAdvice     ,false);
        Helper.SetActiveWithCheck(back            ,false);
        Helper.SetActiveWithCheck(focus           ,false);
        Helper.SetActiveWithCheck(resetTransformBtn, false);
        Helper.SetActiveWithCheck(scanBtn         ,false);
        Helper.SetActiveWithCheck(tutorial        , false);
        Helper.SetActiveWithCheck(topGradient     , false);
        
        Helper.SetActiveWithCheck(issueMessage.gameObject , false);
        Helper.SetActiveWithCheck(corners         ,false);
        Helper.SetActiveWithCheck(rotationCanvas  ,false);
    }

    public void SetScanBtnColor(Color color)
    {
        if (scanBtnImage == null)
            return;

        scanBtnImage.color = color;
    }

    #region StateList
    /// <summary>
    /// Shared base for the state methods: the bottom bar, back and central buttons are shown, and
    /// overlays are hidden. The splash is destroyed on the first call and the field is nulled, so
    /// later calls skip it. logoProductName is toggled directly, not through the helper.
    /// </summary>
    private void SetEntryScene()
    {
        Helper.SetActiveWithCheck(bottomUI, true);
        Helper.SetActiveWithCheck(back, true);
        Helper.SetActiveWithCheck(centralBtn.gameObject, true);
        Helper.SetActiveWithCheck(topGradient, true);
        Helper.SetActiveWithCheck(tutorialScreen, false);

        if (splash != null)
        {
            GameObject.Destroy(splash);
            splash = null;
        }

        Helper.SetActiveWithCheck(bgTransparent, false);
        Helper.SetActiveWithCheck(resetTransformBtn, false);
        Helper.SetActiveWithCheck(titleAdvice, false);
        logoProductName.SetActive(false);
    }

    public void SetScan()
    {
        // SetEntryScene must run first, because the following lines override some of its defaults
        // for the scan state.
        SetEntryScene();
        SetColorButton(false);

        Helper.SetActiveWithCheck(rotationCanvas     , true);
        centralBtn.SetScan();
        Helper.SetActiveWithCheck(tutorialScreen     , false);
        Helper.SetActiveWithCheck(focus              , true);
        Helper.SetActiveWithCheck(resetTransformBtn  , false);
        Helper.SetActiveWithCheck(corners            , true);
        adviceText.SetScan();
    }

    public void Set3DView()
    {
        SetEntryScene();
    }

    /// <summary>
    /// Also used as the frozen-view layout through SetFreezeView.
    /// </summary>
    public void SetRealView()
    {
        SetEntryScene();
        SetColorButton(true);
        centralBtn.SetRealView();

        Helper.SetActiveWithCheck(bgTransparent      , false);
        Helper.SetActiveWithCheck(tutorialScreen     , false);
        Helper.SetActiveWithCheck(scanBtn            , false);
        Helper.SetActiveWithCheck(focus              , false);

        adviceText.SetScanSuccessText();
        Helper.SetActiveWithCheck(corners            , false);
    }

    public void SetTutorial()
    {
        SetInitialIntroHelpScreen();

        // Hides the central button again after SetEntryScene, called inside
        // SetInitialIntroHelpScreen, showed it.
        Helper.SetActiveWithCheck(centralBtn.gameObject  , false);

        tutorialScreenComponent.SetArEntryScreen();


        Helper.SetActiveWithCheck(back            , false);
        Helper.SetActiveWithCheck(rotationCanvas  , false);
        Helper.SetActiveWithCheck(topGradient     , false);
    }

    public void SetHelp()
    {
        SetInitialIntroHelpScreen();

        tutorialScreenComponent.SetHelpScreen();

        Helper.SetActiveWithCheck(back            , false);
        Helper.SetActiveWithCheck(bottomUI        , false);
        Helper.SetActiveWithCheck(rotationCanvas  , false);
        Helper.SetActiveWithCheck(corners         , false);
    }

    public void SetShareOff()
    {
        Helper.SetActiveWithCheck(snapshotObject       , false);
    }
    #endregion

    public void SetSwatchOn(bool value)
    {
        // Flips the background based on its current state rather than on value, so two calls in a
        // row restore it; value only drives the product logo.
        Helper.SetActiveWithCheck(bgTransparent,!bgTransparent.activeSelf);
        logoProductName.SetActive(value);
        resetTransformBtn.SetActive(false);
    }

    public void SetColorButton(bool value)
    {
        // Activates the central button and returns early when the helper reports false, so no
        // ColorButton lookup is made.
        if (!Helper.SetActiveWithCheck(centralBtn.gameObject, true))
            return;

        ColorButton cb = centralBtn.GetComponentInChildren<ColorButton>();

        if (cb != null)
            cb.SetButtonActive(value);
    }

    public void SetFreezeView()
    {
        SetRealView();
    }

    /// <summary>
    /// Layout shared by the tutorial and help screens, built on SetEntryScene. The tutorial screen
    /// is shown only when the component reports that it has one.
    /// </summary>
    private void SetInitialIntroHelpScreen()
    {
        SetEntryScene();

        Helper.SetActiveWithCheck(back             , false);
        Helper.SetActiveWithCheck(tutorialScreen   , tutorialScreenComponent.HasTutorialScreen);
        Helper.SetActiveWithCheck(bgTransparent    , true);

        // Color is a struct, so it is copied, changed and assigned back. Its alpha is forced to 1
        // so the background is fully opaque; for example, a 0.3 alpha becomes 1.
        Image img = bgTransparent.GetComponent<Image>();
        Color c = img.color; c.a = 1;
        img.color = c;

        Helper.SetActiveWithCheck(resetTransformBtn, false);
        Helper.SetActiveWithCheck(scanBtn          , false);
        Helper.SetActiveWithCheck(focus            , false);
    }

    public void SetMessage(string message)
    {
        Helper.SetActiveWithCheck(issueMessage.gameObject, true);
        issueMessage.SetIssueMessage(message);
        Helper.SetActiveWithCheck(resetTransformBtn, false);
    }

    #region ButtonMethods
    public void ResetTransformButtonAction ()
    {
        Helper.SetActiveWithCheck(resetTransformBtn, false);
    }

    public void CloseArTutorial()
    {
        Helper.SetActiveWithCheck(bgTransparent, false);
        Helper.SetActiveWithCheck(tutorialScreen, false);
        Helper.SetActiveWithCheck(focus, true);
    }

    public void ScreenshotDone(Texture2D texture)
    {
        Helper.SetActiveWithCheck(snapshotObject, true);

        // The previous sprite and its texture are destroyed before they are replaced, so repeated
        // screenshots do not keep old textures alive.
        Image img = snapshotObject.transform.Find("SnapshotImage").GetComponent<Image>();
        if (img.sprite != null)
        {
            GameObject.Destroy(img.sprite.texture);
            GameObject.Destroy(img.sprite);
        }

        // The sprite covers the whole texture with a centred pivot. The passed texture is
        // destroyed by the next call to this method.
        img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

        Helper.SetActiveWithCheck(bottomUI, true);

        // The central button switches to sharing mode after the bottom bar is shown.
        centralBtn.SetShare();
        resetTransformBtn.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Changes the UI settings based on the config.json
    /// </summary>
    public void SetFromConfig(bool useDynamicMarker)
    {
        // With a dynamic marker, the bottom corner objects are destroyed within the same frame.
        // Otherwise, the scan button and the tutorial text object are destroyed at the end of the
        // frame.
        if (useDynamicMarker)
        {
            focus = corners;

            GameObject.DestroyImmediate(bottomLeft);
            GameObject.DestroyImmediate(bottomRight);

        }
        else
        {
            focus = corners;

            GameObject.Destroy(scanBtn);
            GameObject.Destroy(tutText.gameObject);
        }

        // Focus starts hidden; SetScan and CloseArTutorial show it later.
        Helper.SetActiveWithCheck(focus,false);
    }
}
