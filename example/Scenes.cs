/*
 * Builds the object hierarchies of the app's scenes and prefabs in code. Register creates the
 * prefab templates once, keeps them in static fields and registers a builder per scene name. It
 * must therefore run before a scene is loaded, since Initial links those templates into the
 * objects it makes. Initial builds the app controller and its UI, fills serialized fields by name
 * through Set and Host.SetField, and attaches persistent listeners through On. SDDiscoverScene
 * builds nothing, and Tech builds the AR and 3D cameras and the user-defined target.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// What Unity's scene files SDInitial, SDDiscoverScene and SDTechScene and the prefabs would hold, built in code:
/// the objects, their serialized references and the persistent listeners of their events and buttons.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Prefab roots made by Register and read by Initial when SDInitial is built.
    /// </summary>
    static GameObject cursor, swatchButton, separationText, freezeCamera, cloudReco, winEditorPanel;

    public static void Register()
    {
        cursor = With(Host.CreatePrefab("Cursor"), typeof(RectTransform), typeof(Cursor));
        // The root carries the Button and CanvasGroup; below it go MaskObject/Button with an Image
        // and a sibling Text label.
        swatchButton = With(Host.CreatePrefab("ButtonContainer"), typeof(RectTransform), typeof(ButtonContainerReferences), typeof(Button), typeof(CanvasGroup));
        Add(Add(swatchButton, "MaskObject", typeof(RectTransform)), "Button", typeof(Image));
        Add(swatchButton, "Text", typeof(Text));
        separationText = With(Host.CreatePrefab("SeparationText"), typeof(RectTransform));
        Add(separationText, "Text", typeof(Text));
        // The Picture child is the SpriteRenderer that Program's Print reports by texture size.
        freezeCamera = With(Host.CreatePrefab("FreezeCamera"), typeof(Camera), typeof(FreezeCamera));
        Add(freezeCamera, "Picture", typeof(SpriteRenderer));
        // This target exists only as the cloud handler's template; no scene places it.
        GameObject cloudTarget = With(Host.CreatePrefab("CloudTarget"), typeof(ImageTargetBehaviour), typeof(LocalTrackTarget));
        cloudReco = With(Host.CreatePrefab("CloudRecognition"), typeof(CloudRecoBehaviour), typeof(CloudRecoEventHandler));
        // Set writes the serialized field by name; CloudRecoEventHandler passes this object to
        // Finder.EnableTracking for each match it accepts.
        Set(cloudReco.GetComponent<CloudRecoEventHandler>(), "imageTargetTemplate", cloudTarget.GetComponent<ImageTargetBehaviour>());
        winEditorPanel = Host.CreatePrefab("WinEditorPanel");
        GameObject panel = Add(winEditorPanel, "Panel", typeof(Image));
        Add(panel, "InputField", typeof(InputField));
        // The three panel buttons get no click listeners here.
        foreach (string b in new[] { "3DButton", "ARButton", "FreezeButton" }) Add(panel, b, typeof(Image), typeof(Button));

        Host.RegisterScene("SDInitial", Initial);
        // A builder that adds nothing.
        Host.RegisterScene("SDDiscoverScene", () => { });
        Host.RegisterScene("SDTechScene", Tech);
    }

    static void Initial()
    {
        // One root holds every app-wide controller, so GetComponent on it reaches each of them, as
        // the lines below do.
        GameObject app = Add(null, "AppController", typeof(AppController), typeof(AppStateMachine), typeof(NetworkController),
            typeof(WebViewController), typeof(DownloadController), typeof(UIDeviceSelector), typeof(AppSpecific),
            typeof(TrialController), typeof(Analytics), typeof(DownloadMarker), typeof(DownloadFreezeUI));
        AppStateMachine asm = app.GetComponent<AppStateMachine>();
        DownloadController dc = app.GetComponent<DownloadController>();
        Analytics an = app.GetComponent<Analytics>();

        // EdgeUI is the canvas root: its components are fetched from edge below, and its children
        // are the UI pieces.
        GameObject edge = Add(app, "EdgeUI", typeof(RectTransform), typeof(CanvasScaler), typeof(UIController), typeof(SwatchController),
            typeof(SwatchCreator), typeof(UIView), typeof(UIAction), typeof(TutorialScreen));
        UIController ui = edge.GetComponent<UIController>();
        UIAction ua = edge.GetComponent<UIAction>();
        SwatchController sc = edge.GetComponent<SwatchController>();
        GameObject splash = Add(edge, "Splash", typeof(Image), typeof(SplashScreen));
        GameObject topGradient = Add(edge, "TopGradient", typeof(Image));
        GameObject title = Add(edge, "TitleText", typeof(Text), typeof(TitleText));
        GameObject logo = Add(edge, "LogoProductName", typeof(Image));
        GameObject titleAdvice = Add(edge, "TitleAdvice", typeof(Image));
        GameObject advice = Add(edge, "AdviceText", typeof(Text), typeof(AdviceText));
        AdviceText at = advice.GetComponent<AdviceText>();
        GameObject corners = Add(edge, "Corners", typeof(RectTransform), typeof(UICornerFX));
        // Two of these names are looked up again with Find when UIView is wired, so they must stay
        // as written.
        foreach (string c in new[] { "TopLeft", "TopRight", "BottomLeft", "BottomRight" }) Add(corners, c, typeof(Image));
        GameObject rotation = Add(edge, "RotationCanvas", typeof(Image), typeof(RotationClip));
        // The listener runs when RotationClip's time runs out; the canvas starts inactive, so the
        // clip only counts once something shows it.
        On(rotation.GetComponent<RotationClip>().onEnd, () => ui.OnRotation(true));
        rotation.SetActive(false);
        // Btn attaches listeners in the order given: the scan action first, then analytics.
        GameObject scan = Btn(edge, "ScanBtn", ua.ButtonActionScan, an.HandleOnScan);
        GameObject reset = Btn(edge, "ResetTransformBtn", ui.ResetTransformButtonAction, ua.ButtonActionResetTransform);
        GameObject swatchesObject = Add(edge, "SwatchesObject", typeof(RectTransform), typeof(CanvasGroup));
        GameObject swatches = Add(swatchesObject, "Swatches", typeof(VerticalLayoutGroup));
        GameObject bg = Add(edge, "TransparentBG", typeof(Image));
        GameObject snapshot = Add(edge, "SnapShotState", typeof(RectTransform));
        Add(snapshot, "SnapshotImage", typeof(Image));

        GameObject bottom = Add(edge, "BottomUI", typeof(Image));
        GameObject panel = Add(bottom, "ButtonPanel", typeof(HorizontalLayoutGroup), typeof(ButtonPanel));
        // Set takes name/value pairs, and each name must match a serialized field of the target.
        Set(panel.GetComponent<ButtonPanel>(), "placeBtn", Btn(panel, "PlaceBtn", ua.ButtonActionPlace),
            "cameraBtn", Btn(panel, "CameraBtn", ua.ButtonActionSnapshot, an.HandleOnSnapshot),
            "shareButton", Btn(panel, "ShareBtn", () => ua.ButtonActionShare(edge)));
        GameObject central = Add(bottom, "CentralButtons", typeof(RectTransform), typeof(CentralButtonController));
        CentralButtonController cbc = central.GetComponent<CentralButtonController>();
        GameObject layout = Add(central, "Layout", typeof(HorizontalLayoutGroup));
        // ColorBtn calls both the UI action and the central controller's texture handler; the icon
        // sprites get the listed names.
        ColorButton color = Icons<ColorButton>(Btn(layout, "ColorBtn", ua.ButtonActionColorButton, cbc.HandleOnPressTexture), false, "ColorIcon", "ColorCloseIcon");
        LightButton light = Icons<LightButton>(Btn(layout, "LightBtn", ua.ButtonActionLight), false, "LightOffIcon", "LightOnIcon");
        // Added after Btn's listener, so the sprite is set after ButtonActionLight has run.
        On(light.GetComponent<Button>().onClick, light.SetButtonSprite);
        // showItem is true here and for help, false for the colour and light buttons.
        FreezeButton freeze = Icons<FreezeButton>(Btn(layout, "FreezeBtn", ua.ButtonActionFreeze), true, "FreezeIcon");
        // HelpBtn sits on BottomUI, not in the central layout; its Icon child is added next.
        HelpButton help = Icons<HelpButton>(Btn(bottom, "HelpBtn", ua.ButtonActionHelp), true);
        Add(help.gameObject, "Icon", typeof(Image));
        GameObject loadingText = Add(central, "LoadingText", typeof(Text));
        loadingText.GetComponent<Text>().text = "Loading";
        // The central controller references the buttons made just above, so this Set must follow
        // them.
        Set(cbc, "colorBtn", color, "lightBtn", light, "loadingText", loadingText, "btnPanel", panel.GetComponent<ButtonPanel>(),
            "helpBtn", help, "freezeBtn", freeze);
        GameObject back = Btn(edge, "BackBtn", ua.ButtonActionQuit);
        Add(back, "Icon", typeof(Image));

        GameObject loading = Add(edge, "LoadingBar", typeof(RectTransform), typeof(LoadingBar));
        // anchorMax of one makes the loader span the whole bar; Program prints its x as the fill.
        RectTransform loader = Add(loading, "Loader", typeof(Image)).GetComponent<RectTransform>();
        loader.anchorMax = Vector2.one;
        GameObject issue = Add(edge, "IssueMessage", typeof(Image), typeof(IssueMessage));
        Set(issue.GetComponent<IssueMessage>(), "text", Add(issue, "Text", typeof(Text)).GetComponent<Text>());
        GameObject freezeIssue = Add(edge, "FreezeIssue", typeof(Image), typeof(FreezeModeImageController));
        // The close button's listener lives on the FreezeIssue object that the button sits under.
        Btn(freezeIssue, "FreezeIssueCloseBtn", freezeIssue.GetComponent<FreezeModeImageController>().HandleCloseFreezeModeImage);
        // Built first and hidden afterwards, so its children exist while it is inactive.
        freezeIssue.SetActive(false);
        GameObject tutScreen = Add(edge, "TutorialScreen", typeof(RectTransform));
        TutorialScreen ts = edge.GetComponent<TutorialScreen>();
        Set(ts, "tutorialImage", Add(tutScreen, "TutorialImage", typeof(Image)).GetComponent<Image>(),
            "helpImage", Add(tutScreen, "HelpImage", typeof(Image)).GetComponent<Image>());
        GameObject tutText = Add(tutScreen, "TutorialText", typeof(Text));
        tutText.GetComponent<Text>().text = "Point at the floor and press Scan";
        Btn(tutScreen, "TutorialSkipBtn", ui.CloseArTutorial, ua.ButtonActionTutorialSkip);
        Btn(tutScreen, "HelpCloseBtn", ua.ButtonActionHelp);
        GameObject tutorial = Add(edge, "Tutorial", typeof(Image));
        // The lambda captures tutorial and deactivates it on click.
        Btn(tutorial, "TutorialCloseBtn", () => tutorial.SetActive(false));
        GameObject vignette = Add(edge, "Vignette", typeof(Image));

        GameObject product = Add(app, "Product", typeof(ModelController), typeof(MarkerController), typeof(MiniMode));
        product.tag = "Product";
        // Camera3DPositioning finds a child named Container under the product and frames the
        // renderers inside it, so this name must stay.
        Add(product, "Container");
        // Mat looks shaders up by name; both shadow materials use Unlit/Transparent.
        Set(product.GetComponent<ModelController>(), "defaultShadowMaterial", Mat("Unlit/Transparent", "ContactShadow"),
            "lightShadowMaterial", Mat("Unlit/Transparent", "LightShadow"));

        Set(app.GetComponent<AppController>(), "cloudRecoPrefab", cloudReco, "issueMessage", issue.GetComponent<IssueMessage>(),
            "uiController", edge, "product", product);
        // setFromConfig lists app, edge and advice as plain objects, assigned directly rather than
        // through Set.
        app.GetComponent<NetworkController>().setFromConfig = new[] { app, edge, advice };
        WebViewController wvc = app.GetComponent<WebViewController>();
        Set(wvc, "winEditorPanel", winEditorPanel);
        // These materials are public fields of DownloadController, so they are assigned directly;
        // each gets the shader named as Mat's first argument.
        dc.standardMetallic = Mat("Standard", "StandardMetallic");
        dc.standardSpecular = Mat("Standard (Specular setup)", "StandardSpecular");
        dc.unlitTransparent = Mat("Unlit/Transparent", "UnlitTransparent");
        dc.unlitTexture = Mat("Unlit/Texture", "UnlitTexture");
        // RT passes each object's RectTransform rather than the object; uiForTransparency is an
        // array holding only the BottomUI image.
        Set(app.GetComponent<UIDeviceSelector>(), "topGradient", topGradient, "backBtn", RT(back), "horLayout", RT(layout),
            "leftBtn", help.gameObject, "centralBtn", central, "uiForTransparency", new Graphic[] { bottom.GetComponent<Image>() },
            "canvasScaler", edge.GetComponent<CanvasScaler>(), "bottomBannerRT", RT(bottom), "corners", RT(corners),
            "logoProductname", RT(logo), "swatchObject", RT(swatchesObject));
        Set(app.GetComponent<AppSpecific>(), "tutorial", tutorial);
        Set(app.GetComponent<DownloadFreezeUI>(), "freezeModeImage", freezeIssue.GetComponent<Image>());

        UIView view = edge.GetComponent<UIView>();
        // UIController gets both scene objects and a template: freezeCameraPrefab is the object
        // built in Register.
        Set(ui, "resetTransformBtn", reset, "scanBtn", scan, "vignette", vignette, "uiView", view, "miniMode", product.GetComponent<MiniMode>(),
            "lightProvider", light, "freezeCameraPrefab", freezeCamera, "uiCorner", corners.GetComponent<UICornerFX>(),
            "freezeIssue", freezeIssue, "freezeBtn", freeze.gameObject, "titleText", title.GetComponent<TitleText>(),
            "loadingBar", loading.GetComponent<LoadingBar>());
        // BottomLeft and BottomRight are found by name under Corners, relying on the names given
        // when the corners were added.
        Set(view, "titleAdvice", titleAdvice, "bgTransparent", bg, "tutorialScreen", tutScreen, "corners", corners, "splash", splash,
            "resetTransformBtn", reset, "adviceText", at, "snapshotObject", snapshot, "back", back, "scanBtn", scan,
            "tutorial", tutorial, "bottomUI", bottom, "centralBtn", cbc, "topGradient", topGradient,
            "issueMessage", issue.GetComponent<IssueMessage>(), "tutorialScreenComponent", ts, "rotationCanvas", rotation,
            "bottomLeft", corners.transform.Find("BottomLeft").gameObject, "bottomRight", corners.transform.Find("BottomRight").gameObject,
            "tutText", tutText.GetComponent<Text>(), "logoProductName", logo);
        Set(sc, "swatchProductObject", swatches.transform);
        // SwatchCreator is handed the Register templates; swatches serves both as the container
        // and as productNameObject.
        Set(edge.GetComponent<SwatchCreator>(), "swatchesContainer", swatches, "cursorPrefab", cursor, "buttonPrefab", swatchButton,
            "productNameObject", swatches, "textSeparationPrefab", separationText);
        // UIAction and AdviceText hold the same AppStateMachine whose events are wired below.
        Set(ua, "appState", asm, "uiCtrl", ui);
        Set(at, "text", advice.GetComponent<Text>(), "appState", asm);
        Set(title.GetComponent<TitleText>(), "productName", title.GetComponent<Text>());
        Set(loading.GetComponent<LoadingBar>(), "loaderRT", loader);
        Set(splash.GetComponent<SplashScreen>(), "image", splash.GetComponent<Image>());

        // Each state machine event gets its listeners in the order listed.
        On(asm.OnTrackingFound, at.HandleOnTrackingFound, cbc.HandleOnTrackingFound);
        On(asm.OnTrackingLost, at.HandleOnTrackingLost, cbc.HandleOnTrackingLost);
        // Entering the 3D scene also shows the help button through a lambda.
        On(asm.OnEnter3DScene, ts.Set3DHelpScreen, () => help.SetButtonActive(true));
        On(asm.OnEnterARTechScene, an.HandleOnEnterARTechScene);
        On(asm.OnEnterScan, an.HandleOnEnterScan);
        On(asm.OnSharing, an.HandleOnSharing);
        // Quit reaches seven listeners, from the download controller to analytics.
        On(asm.OnQuit, dc.HandleOnQuit, ui.HandleOnQuit, sc.HandleOnQuit, cbc.HandleOnQuit, at.HandleOnQuit,
            loading.GetComponent<LoadingBar>().HandleOnQuit, an.HandleOnQuit);
        On(asm.OnOrientationChange, ui.HandleOnOrientationChange);
        // Model readiness fans out to five listeners: UI, panel, advice, light and analytics.
        On(dc.OnModelReadyUnityEvent, ui.HandleOnModelReady, panel.GetComponent<ButtonPanel>().HandleOnModelReady, at.HandleOnModelReady,
            light.HandleOnModelReady, an.HandleOnModelReady);
        // cbc's texture handler is reached both from this event and directly from ColorBtn's
        // click.
        On(sc.OnPressTexture, asm.HandleOnPressTexture, cbc.HandleOnPressTexture);
        On(wvc.OnFreezeModeFail, ui.HandleOnFreezeModeFail);
    }

    static void Tech()
    {
        // The Tech scene has roots only: the AR camera with its child Camera, the 3D camera, its
        // background, the target, its controller and a bare CloudRecognition object.
        GameObject arCamera = Add(null, "ARCamera", typeof(QCARBehaviour), typeof(QCARCameraController));
        Add(arCamera, "Camera", typeof(Camera));
        // where the device is held, looking down at the marker
        arCamera.transform.position = new Vector3(0f, 0.6f, -0.8f);
        // Pitched 37° down from 0.6 up and 0.8 back, the view axis meets the ground near the
        // origin, since atan(0.6 / 0.8) ≈ 36.9°.
        arCamera.transform.rotation = Quaternion.Euler(37f, 0f, 0f);
        // Both 3D objects carry the Scene3D tag.
        Add(null, "3DCamera", typeof(Camera), typeof(Camera3DPositioning)).tag = "Scene3D";
        Add(null, "3DBackground").tag = "Scene3D";
        GameObject target = Add(null, "UserDefinedTarget", typeof(ImageTargetBehaviour), typeof(LocalTrackTarget));
        // The trackable name is set through the serialized field name mTrackableName.
        Set(target.GetComponent<ImageTargetBehaviour>(), "mTrackableName", "UserDefinedTarget");
        GameObject udt = Add(null, "UserDefinedTargetController", typeof(UserDefinedTargetBuildingBehaviour),
            typeof(UserDefinedTargetEventHandler), typeof(DatasetController));
        // The user-defined handler, like the cloud one, gets its template target by field name.
        Set(udt.GetComponent<UserDefinedTargetEventHandler>(), "imageTargetTemplate", target.GetComponent<ImageTargetBehaviour>());
        // A plain object with no components.
        Add(null, "CloudRecognition");
    }

    // A new object under parent (a root when null) with these components; under a prefab it is part of the asset.
    static GameObject Add(GameObject parent, string name, params Type[] components)
    {
        GameObject g = new GameObject(name);
        // worldPositionStays false keeps the new object's default local position, rotation and
        // scale under the parent.
        if (parent != null) g.transform.SetParent(parent.transform, false);
        return With(g, components);
    }

    static GameObject With(GameObject g, params Type[] components)
    {
        // Components are added in the order listed.
        foreach (Type t in components) g.AddComponent(t);
        return g;
    }

    static GameObject Btn(GameObject parent, string name, params UnityAction[] onClick)
    {
        // Every button gets an Image plus a Button.
        GameObject g = Add(parent, name, typeof(Image), typeof(Button));
        On(g.GetComponent<Button>().onClick, onClick);
        return g;
    }

    static T Icons<T>(GameObject g, bool showItem, params string[] sprites) where T : AbstractButton
    {
        // T is added to an object that already has its Button and Image, which the next line hands
        // to it.
        T b = g.AddComponent<T>();
        // Each sprite is a 1x1 texture with a centred pivot, named after its string; that name is
        // what Program prints as sprite=.
        Set(b, "button", g.GetComponent<Button>(), "image", g.GetComponent<Image>(), "showItem", showItem,
            "sprites", Array.ConvertAll(sprites, s => { Sprite sp = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one * 0.5f); sp.name = s; return sp; }));
        return b;
    }

    static void On(UnityEvent e, params UnityAction[] calls)
    {
        // Listeners are added as persistent, in the given order.
        foreach (UnityAction a in calls) e.AddPersistentListener(a);
    }

    // Serialized fields as the scene file sets them: name, value, name, value...
    static void Set(object target, params object[] fields)
    {
        // Fields are read in pairs: the even index holds a field name, the odd index its value.
        for (int i = 0; i < fields.Length; i += 2) Host.SetField(target, (string)fields[i], fields[i + 1]);
    }

    static Material Mat(string shader, string name)
    {
        // Shader.Find resolves the shader by name.
        Material m = new Material(Shader.Find(shader));
        m.name = name;
        return m;
    }

    static RectTransform RT(GameObject g)
    {
        // Null when g has no RectTransform.
        return g.GetComponent<RectTransform>();
    }
}
