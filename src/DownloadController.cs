/*
 * Loads one product into the AR scene from its ID, in a fixed order: it downloads a JSON config,
 * then builds the model parts, their first materials, the contact shadows and the swatches, and
 * finally prefetches the textures of the other materials. GetProductData starts the chain when the
 * controller raises OnProductRequest, and Initialize must run first because it sets up the
 * container, marker and model controller that every later step uses. The steps share state through
 * modelController.ModelDict and TextureDict, which are keyed by the part name rule "name, or
 * Object_ plus index". They also share the sentinels array, which tracks the parallel mesh
 * downloads. Events report progress, the point where the model becomes usable, and each extra
 * texture set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using JSON;

[DisallowMultipleComponent]
public class DownloadController : MonoBehaviour {
    /// <summary>
    /// Each event starts with an empty handler, so the class can raise it directly even when nobody
    /// has subscribed, without a null check.
    /// </summary>
    public event System.Action OnDownloadStep = () => { };
    public event System.Action OnDownloadComplete = () => { };
    public event System.EventHandler<ModelReadyEventArg> OnModelReady = (obj, eventArg) => { };
    public event System.EventHandler<ConfigEventArg> OnProductDataEvent = (obj, eventArg) => { };
    public event System.EventHandler<NewStorageEventArg> OnNewTextureStorage = (obj, nsea) => { };
    /// <summary>
    /// If the model has been loaded in the scene
    /// </summary>
    public static bool ModelReady { get; private set; } = false;



    /// <summary>
    /// Holds the deserialized "ar" section of the current product config. It is replaced on each
    /// product request and cleared by HandleOnQuit.
    /// </summary>
    [SerializeField]
    Ar arObject;
    /// <summary>
    /// Notify the UI the model has been downloaded
    /// </summary>
    public UnityEvent OnModelReadyUnityEvent;

    /// <summary>
    /// Set in Initialize: the product root, its child named "Container" that holds the model parts
    /// and shadows, and the invisible floor collider rebuilt for each product.
    /// </summary>
    GameObject productParent;
    GameObject container;
    GameObject groundPlane;

    MarkerController marker;
    UIController uiController;
    ModelController modelController;

    /// <summary>
    /// Is triggered when a new texture or color is selected from the UI
    /// </summary>
    public UnityEvent OnNewTextureSet;

    /// <summary>
    /// Template materials, one per ShaderType. SetTexture instantiates a copy of one of them for
    /// each material it builds, so the assets themselves are never edited.
    /// </summary>
    public Material standardMetallic, standardSpecular, unlitTransparent, unlitTexture;
    private SwatchCreator swatchCreator;
    /// <summary>
    /// One flag per model part, set when that part's download callback runs. Download3DModels polls
    /// these flags to know when every parallel load has finished.
    /// </summary>
    private bool[] sentinels;
    /// <summary>
    /// Divisor for mesh scale. A value of 100 gives parts and shadows a local scale of 0.01, so a
    /// mesh that is 100 units wide ends up 1 unit wide inside the container.
    /// </summary>
    float downScale = 100;

    /// <summary>
    /// Must be called before any product request. It resolves the scene objects and subscribes to
    /// the product request, texture press and light press events, so those handlers can reach
    /// container and modelController.
    /// </summary>
    public void Initialize(AppController controller, UIController uiCtrl)
    {
        
        productParent = controller.ProductGameObject;
        // Find returns null when no child is named "Container", and the .gameObject access then
        // throws. The product object must therefore already contain that child.
        container = productParent.transform.Find("Container").gameObject;
        marker = productParent.GetComponent<MarkerController>();
        modelController = productParent.GetComponent<ModelController>();
        // The UI hooks are optional. Without a UIController, or without a SwatchCreator on it,
        // texture and light presses are simply never handled.
        controller.OnProductRequest += GetProductData;
        uiController = uiCtrl;
        if (uiController != null)
        {
            swatchCreator = uiController.GetComponent<SwatchCreator>();
            if (swatchCreator!=null)
            {
                swatchCreator.OnPressTexture += HandleOnPressTexture;
            }
            uiController.OnLightPress += HandleOnLightPress;
        }
    }

    /// <summary>
    /// Stops every running coroutine of this component, including partial downloads, and clears the
    /// ready flag. It then forces a collection and unloads assets that are no longer referenced.
    /// </summary>
    public void HandleOnQuit() {
        sentinels = null;
        StopAllCoroutines();
        
        DownloadController.ModelReady = false;
        arObject = null;
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// The event's name field is used as the product ID. The config download runs as a coroutine,
    /// so this handler returns at once.
    /// </summary>
    public void GetProductData(object sender, ProductRequestEventArg prea) {
        Debug.Log(prea.name);
        CacheManager.CancelDisposeUnusedItems();
        StartCoroutine(GetProductDataCoroutine(prea.name));
    }

    /// <summary>
    /// Downloads the config, deserializes it, and resets the scene before starting the 3D download.
    /// If the download fails, configFile stays null and nothing in the scene is changed.
    /// </summary>
    IEnumerator GetProductDataCoroutine(string productID) {
        string configFile = null;
        yield return StartCoroutine(DownloadProductData(productID, (result) => configFile = result));
        if (configFile == null) { yield break; }

        // Each parsed JSON object and the Info are disposed when the using blocks end. The 3D
        // download is started, not awaited, inside them.
        using (JSON.JSONObject jsonCurrentProduct = JSON.JSONObject.Parse(configFile)) {
            using (JSON.JSONObject arJson = jsonCurrentProduct.GetObject("ar")) {
                using (JSON.JSONObject infoJson = jsonCurrentProduct.GetObject("info")) { using (Info info = (Info)JSONSerialize.Deserialize(typeof(Info), infoJson.ToString())) {
                        arObject = (Ar)JSONSerialize.Deserialize(typeof(Ar), arJson.ToString());
                        modelController.Models = arObject.models;
                        // Listeners receive the deserialized Ar and Info before any model part
                        // exists.
                        OnProductDataEvent(this, new ConfigEventArg(arObject, info));

                        // The ready flag drops here and only turns true again in
                        // Download3DProductCoroutine, after the models, shadows and swatches are
                        // in place.
                        ModelReady = false;
                        CreateGroundPlane(arObject);

                        ResetParentGameObject(arObject, info);
                        ResetContainerGameObject(productParent);
                        // Started without yield, so this coroutine finishes while the model
                        // download is still running.
                        StartCoroutine(Download3DProductCoroutine(productID, jsonCurrentProduct, arObject, info));

                    }
                }
             }
        }
    }
    /// <summary>
    /// Request the config file from the network
    /// </summary>
    /// <param name="productID">product unique ID</param>
    /// <param name="result">receives a string representation of the json file </param>
    IEnumerator DownloadProductData(string productID, System.Action<string> result) {
        // we check if the app has been correctly initialized because we can receive a few products
        // link in the same time, it block less by waiting in MivoNixScene
        while (Application.loadedLevelName != AppController.TechSceneName) { yield return null; }
        // Builds the config URL from the data URL. For the ID "abc", the text "product/abc.json"
        // is appended to it.
        StringBuilder urlStr = new StringBuilder(Singleton<AppController>.Instance.GetDataURL());
        urlStr.Append("product/");
        urlStr.Append(productID);
        urlStr.Append(".json");
        WWW www = new WWW(urlStr.ToString());
        yield return www;
        // On failure the error is logged and reported, and the user sees a message. result(null)
        // then tells GetProductDataCoroutine to stop.
        if (www.error != null) {
            Debug.LogError("Download product data  " + urlStr.ToString() + " " + www.error);
            Analytics.SendAnalytic("TrackError", new string[] { "Appname", "Product", "Exception", "Class", "Method" },
                new object[] { Singleton<AppController>.Instance.ApplicationName, productID, www.error, this.GetType().ToString(), "DownloadProductData" });
            uiController.SetMessage("A problem occured.\nThe product could not be downloaded");
            result(null);
            www.Dispose();
            yield break;
        }

        // A successful download clears the network error state on the app controller before the
        // text is handed back.
        Singleton<AppController>.Instance.NetworkError(false);
        Debug.Log(www.text);
        result(www.text);
        www.Dispose();
    }
    /// <summary>
    /// Runs when a swatch is pressed in the UI, so the material swap happens across frames without
    /// blocking the handler.
    /// </summary>
    void HandleOnPressTexture(TextureStorage obj) {
        StartCoroutine(PressTexture(obj));
    }
    void HandleOnLightPress(object sender, PredicateEventArg e) {
        StartCoroutine(HandleLightCoroutine(e.value));
    }

    /// <summary>
    /// Switches every part between its lit and unlit main texture. Parts are handled one after
    /// another, each waiting for its download, and parts with no URL for the requested state keep
    /// their current texture.
    /// </summary>
    IEnumerator HandleLightCoroutine(bool value) {
        VisualModelController[] vmcs = container.GetComponentsInChildren<VisualModelController>();
        // change texture to lit 
        if (value) {
            foreach (VisualModelController vmc in vmcs) {
                string url = vmc.CurrentTextureStorage.ProductMaterialItem.shaderValues.albedoMapLit;
                // the texture are not necessary swatch or lit, but they can be the default texture
                // so we need to check if the url is not null  and we exclude the one with swatch
                if (string.IsNullOrEmpty(url)) { continue; }
                yield return StartCoroutine(SetNewMainTexture(url, vmc));
            }
        }
        // back to  "unlit" textures
        else {
            foreach (VisualModelController vmc in vmcs) {
                string url = vmc.CurrentTextureStorage.ProductMaterialItem.shaderValues.albedoMap;
                if (string.IsNullOrEmpty(url)) { continue; }
                yield return StartCoroutine(SetNewMainTexture(url, vmc));
            }
        }
    }

    // Texture type productMaterial.shaderValues.albedoMapLit
    IEnumerator SetNewMainTexture(string url, VisualModelController vmc) {
        // Only the main texture slot changes, and the rest of the material stays as it is. If the
        // download returns null, the slot is set to null.
        Texture2D newTex = null;
        Material material = vmc.GetComponent<Renderer>().material;
        Texture oldTex = material.mainTexture;
        // we do not Cache because we do the cache in the TextureStorage object and in the UIController
        yield return StartCoroutine(Download.LoadAsset(url, (result) => newTex = result));
        // The old texture is destroyed only after the new one is assigned, so the material never
        // points at a destroyed texture.
        material.mainTexture = newTex;
        // no one reference anymore to the texture, it's free for DC
        Destroy(oldTex);
    }

    /// <summary>
    /// Replaces a part's material with the one described by the pressed TextureStorage, then frees
    /// the previous material and its textures.
    /// </summary>
    IEnumerator PressTexture(TextureStorage obj) {
        Material material = obj.ModelObject.GetComponent<Renderer>().material;
        // get old material information before destroying it
        Texture[] textures = GetAllTextures(material);

        // The old textures must be collected before this call: once SetNewTexture assigns the new
        // material, the renderer no longer returns the old one.
        yield return StartCoroutine(SetNewTexture(obj.ModelObject, obj.ProductMaterialItem));

        // store current textureStorage
        obj.ModelObject.GetComponent<VisualModelController>().CurrentTextureStorage = obj;

        // These textures and the old material are no longer referenced by the renderer, so they
        // are destroyed before the unused-asset sweep.
        foreach (Texture texture in textures) {
            Destroy(texture);
        }
        Destroy(material);
        System.GC.Collect();

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Main build sequence. The order matters: TextureDict entries must exist before textures are
    /// set, and the collider fit needs the meshes. The swatches fill TextureDict slots that
    /// DownloadTextures later reads, and ModelReady is set only after everything the user can see
    /// is loaded.
    /// </summary>
    IEnumerator Download3DProductCoroutine(string productID, JSONObject productConfig, Ar arObj, Info infoObj) {
        if (productConfig == null) { yield break; }

        // The unlit shadow always exists. A second "ShadowLight" object is created, inactive, only
        // when mode is exactly "two_state".
        GameObject shadow = CreateShadowGameObject("ShadowUnlit", container, arObj);
        GameObject shadowLight = null;
        string states = arObj.mode;
        if (!string.IsNullOrEmpty(states))
            if (states == "two_state") {
                shadowLight = CreateShadowGameObject("ShadowLight", container, arObj);
                shadowLight.SetActiveWithCheck(false);
            }

        bool success = false;
        // Aborts the whole build if any part failed to download or register, so later steps can
        // index ModelDict by every model name.
        yield return StartCoroutine(Download3DModels(productID, arObj, container, modelController, result => success = result));
        if (!success) {
            uiController.SetMessage("A problem occured.\nThe product could not be downloaded");
            yield break;
        }

        // The swatch result from DownloadTexture is overwritten by DownloadShadowModel before it
        // is read, so the later check only depends on the shadow mesh.
        success = false;
        yield return StartCoroutine(DownloadTexture(arObj.models, infoObj, modelController, result => success = result));

        // compute the true center of the loaded model 
        BoxCollider boxCollider = Helper.FitColliderToChildren(container);
        // report the offset in the center (otherwise he model can hide its center when changing rot)
        modelController.OffsetPosY = boxCollider.center.y;

        // A missing shadow mesh skips the shadow texture step but does not stop the build.
        yield return StartCoroutine(DownloadShadowModel(productID, arObj, shadow, shadowLight, 
            modelController, result => success = result));

        if (success) {
            yield return StartCoroutine(DownloadShadowTexture(arObj, shadow, shadowLight, 
                                                              modelController));
        }

        // Fills the TextureStorage slots from index 1 on. A slot stays null when its swatch could
        // not be loaded.
        yield return StartCoroutine(DownloadSwatches(productID, arObj));

        // Set before the ready events fire, so handlers that check ModelReady already see true.
        ModelReady = true;

        OnModelReady(this, new ModelReadyEventArg(productParent, modelController.TextureDict, productID));
        OnModelReadyUnityEvent.Invoke();

        // Runs after the ready events, so the user can interact with the model while the other
        // textures are being prefetched.
        yield return StartCoroutine(DownloadTextures(productID,arObj.models, infoObj, modelController));

        OnDownloadComplete();
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// Make sure we have a big plane to detect the floor
    /// </summary>
    /// <param name="ar"></param>
    void CreateGroundPlane(Ar ar) {
        // Only one ground plane exists at a time. The plane from the previous product is destroyed
        // first, and Destroy on null does nothing.
        Destroy(groundPlane);
        // A unit cube with its renderer off, so it is invisible but its BoxCollider still takes
        // raycasts on the "GroundPlane" layer.
        GameObject plane = groundPlane = GameObject.CreatePrimitive(PrimitiveType.Cube);
        plane.GetComponent<Renderer>().enabled = false;
        plane.layer = LayerMask.NameToLayer("GroundPlane");
        BoxCollider b = plane.GetComponent<BoxCollider>();
        b.size = Vector3.one;
        // Because the collider size is 1, the collider is exactly 10000 by 0.05 by 10000 world
        // units.
        plane.transform.localScale = new Vector3(10000, 0.05f, 10000);
        if (ar.useVerticalMovement) {
            plane.AddComponent<GroundPlaneVertical>();
        }
    }
    /// <summary>
    /// The parent object contains the productcontroller and the markercontroller
    /// we can't move it or change the scale
    /// </summary>
    void ResetParentGameObject(Ar ar, Info info) {
        // The root is renamed after the product and reset to unit scale at the origin. Placement
        // is then left to the marker follower set up from the Ar config.
        productParent.name = info.name;
        productParent.transform.localScale = Vector3.one;
        productParent.transform.position = Vector3.zero;
        // we change the position or rotation in the markerfollower
        marker.InitMarkerFollower(ar);
        modelController.Init();
    }
    /// <summary>
    /// the container game object contains either the model or the shadows (2 state )
    /// and is a child of the parent game object
    /// </summary>
    void ResetContainerGameObject(GameObject parentObject) {
        // The parentObject argument is not read. The container field is reset directly, to unit
        // scale on the "Model" layer.
        Transform containerTransform = container.transform;
        containerTransform.localScale = Vector3.one;
        containerTransform.gameObject.layer = LayerMask.NameToLayer("Model");
    }

    /// <summary>
    /// Creates an empty shadow holder under the container, at its origin with no rotation, and
    /// scaled by 1/downScale like the model parts. The mesh and renderer are added later by the
    /// shadow steps.
    /// </summary>
    GameObject CreateShadowGameObject(string name, GameObject parentObject, Ar ar) {
        GameObject go = new GameObject(name);
        go.layer = LayerMask.NameToLayer("Model");
        go.tag = "Model";
        // the shadow mesh is centered,we don't apply the same offset in y
        float scaleFactor = 1f / downScale;
        Transform goTransform = go.transform;
        goTransform.parent = parentObject.transform;
        goTransform.localPosition = Vector3.zero;
        // With downScale 100 this is 0.01, the same scale LoadModel gives each part.
        goTransform.localScale = Vector3.one * scaleFactor;
        goTransform.localRotation = Quaternion.identity;
        return go;
    }

    #region Model
    /// <summary>
    /// Starts one download per part at the same time, then waits frame by frame until every part's
    /// callback has run. It reports success only when every part was registered.
    /// </summary>
    IEnumerator Download3DModels(string productId,Ar ar, GameObject container, ModelController modelController, System.Action<bool> result) {
        List<GameObject> modelList = new List<GameObject>();
        float scale = 1f / downScale;
        // ignore exact dimensions for the moment
        modelController.ModelScale = scale;
        Model[] models = ar.models;
        // Recreated for each product, sized to the part count. A product with zero parts ends the
        // wait after one frame and reports success, because 0 equals 0.
        sentinels = new bool[models.Length];
        for (int i = 0; i < models.Length; i++) {
            Model modelObj = models[i];
            string modelURL = modelObj.modelURL;

            // launch as many coroutine as we need parts (wheel, stand ..)
            StartCoroutine(LoadModelCoroutine(modelObj, i, productId, modelList, scale, modelURL));
        }

        // wait until all the parts are loaded
        bool checkLoop = true;
        // Polls once per frame. For example, with the flags [true, false, true] it keeps looping
        // until the second callback sets its flag.
        while (checkLoop) {
            checkLoop = false;
            foreach(bool b in sentinels) {
                if (!b) { checkLoop = true;break; }
            }
            yield return null;
        }
        // Callbacks mark their flag even when the download fails. A failed or duplicate part
        // therefore ends the wait but leaves modelList short, and the result is false.
        result(modelList.Count == models.Length);
    }

    /// <summary>
    /// The flag is set inside the callback, before the mesh is built. Download3DModels can resume
    /// on a later frame, once every flag is true.
    /// </summary>
    IEnumerator LoadModelCoroutine(Model modelObj, int i, string productId, List<GameObject> modelList, float scale, string modelURL) {
        byte[] bytes = null;
        yield return StartCoroutine(Download.LoadAsset(modelURL, (value) => {
            OnDownloadStep();
            sentinels[i] = true;
            bytes = value;
            if (bytes != null) {
                LoadModel(value, modelObj, i, productId, modelList, scale);
            }
        }, true, false));
    }

    /// <summary>
    /// Builds one part under the container from the serialized mesh bytes and registers it in both
    /// dictionaries. It returns false when the part's key is already taken.
    /// </summary>
    bool LoadModel(byte[] bytes, Model modelObj, int i,string productId,List<GameObject> modelList, float scale) {
        // create object
        string key = string.IsNullOrEmpty(modelObj.name) ? "Object_" + i : modelObj.name;
        // every part of the model has its own game object
        GameObject partObject = new GameObject(key, typeof(VisualModelController));
        // Each part gets its own GameObject with a VisualModelController. Its key is the model
        // name, or "Object_" plus the index when the name is empty, so the third unnamed part
        // becomes "Object_2".
        partObject.tag = "Model";
        Transform trPart = partObject.transform;
        trPart.parent = container.transform;
        trPart.localRotation = Quaternion.identity;
        // Every part uses the same 1/downScale scale, and the rotation is reset inside the
        // container.
        trPart.localScale = Vector3.one * scale;

        MeshFilter mf = partObject.AddComponent<MeshFilter>();
        // mesh
        mf.mesh = MeshSerializer.ReadMesh(bytes);

        // keep a reference for the controller
        try {
            // Dictionary.Add throws when two parts share a key. The catch reports the error, and
            // the part is never added to modelList, so Download3DModels reports failure.
            modelController.ModelDict.Add(key, partObject);
        }
        catch (System.Exception e) {
           
            Analytics.SendAnalytic("TrackError", new Dictionary<string, object> { { "Appname", Singleton<AppController>.Instance.ApplicationName }, { "ProductId", productId }, { "Exception", e.Message }, { "Class", this.GetType().ToString() }, { "Method", "Download3DModel" } });
            uiController.SetMessage("A problem occured.\nThe product could not be downloaded");
            return false;
        }
        // The TextureDict entry starts as null. DownloadTexture later replaces it with an array
        // sized to the part's material count.
        modelController.TextureDict.Add(partObject,null);
        // we need to know how many model for calculating the size of textures in Megs
        modelList.Add(partObject);
        return true;
    }
    #endregion

    /// <summary>
    /// Gives each part a renderer and applies its first product material, and builds the
    /// TextureStorage for index 0. It reports false when a swatch image download for a
    /// multi-material part returned nothing.
    /// </summary>
    IEnumerator DownloadTexture(Model[] models, Info info, ModelController modelController, System.Action<bool> result) {
        bool swatchesLoaded = true;
        for (int i = 0; i < models.Length; i++) {
            OnDownloadStep();
            Model modelObj = models[i];
      
            // This key rule must match LoadModel, or the ModelDict lookup below throws.
            string name = string.IsNullOrEmpty(modelObj.name) ? "Object_" + i : modelObj.name;

            // TEXTURES stored all in "productMaterials" array
            TextureStorage[] tsArray = new TextureStorage[modelObj.productMaterials.Length];
            // One slot per product material. Slot 0 is filled here and the others by GetSwatch, so
            // any of those may stay null.
            GameObject modObj = modelController.ModelDict[name];
                modelController.TextureDict[modObj] = tsArray;

            // Shadows, light probes and reflection probes are turned off on every part renderer.
            MeshRenderer meshRenderer = modObj.AddComponent<MeshRenderer>();

            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRenderer.useLightProbes = false;
            meshRenderer.receiveShadows = false;
            meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
           
            // Each model must list at least one product material, since index 0 is always used as
            // the starting look.
            ProductMaterial productMaterial = modelObj.productMaterials[0];

            yield return StartCoroutine(SetNewTexture(modObj, productMaterial));

            string swatchUrl = null;
            Texture2D swatchTexture = null;
            // Swatch images are only needed when a part offers more than one material. A part with
            // a single material gets no swatch texture and no swatch URL.
            if (modelObj.productMaterials.Length != 1) {
                swatchUrl = productMaterial.swatchURL2x;
                if (!string.IsNullOrEmpty(swatchUrl)) {
                    yield return StartCoroutine(Download.LoadAsset(swatchUrl, (value) => swatchTexture = value));
                    // some swatches can be refused by unity for bad format
                    if (swatchTexture == null) { swatchesLoaded = false; }
                }
                else {
                    // When no 2x swatch URL is given, only the plain swatch URL is stored and
                    // nothing is downloaded for it here.
                    swatchUrl = productMaterial.swatch;
                }
            }
            
            // Material names are shown lowercased with underscores turned into spaces, so
            // "Dark_Oak" becomes "dark oak".
            string tsName = productMaterial.name;
            if (tsName != null) {
                tsName = tsName.ToLower().Replace('_', ' ');
            }
            // Also recorded as the part's current storage, which HandleLightCoroutine reads for
            // its lit and unlit URLs.
            tsArray[0] = new TextureStorage(productMaterial, tsName, modObj, swatchTexture, swatchUrl);
            modObj.GetComponent<VisualModelController>().CurrentTextureStorage = tsArray[0];
        }
        // Ends with a result once every part has a renderer and a first material.
        result(swatchesLoaded);
    }

    /// <summary>
    /// Builds a material from the description, assigns it to the part's renderer, and then raises
    /// OnNewTextureSet. Both the first setup and the swatch presses go through here.
    /// </summary>
    public IEnumerator SetNewTexture(GameObject modObj, ProductMaterial productMaterial) {
        Material newMat = null;

        yield return StartCoroutine(SetTexture(productMaterial, (actionMat) => { newMat = actionMat; }));

        Renderer renderer = modObj.GetComponent<Renderer>();
        // The renderer needs a Renderer component already on the object, as added in
        // DownloadTexture. If SetTexture matched no shader type, newMat is null.
        renderer.material = newMat;
        // update outline
        OnNewTextureSet.Invoke();
    }
    #region swatches
    /// <summary>
    /// For each part, loads the swatch of every material after the first, one at a time, and raises
    /// a download step for each. Materials are visited in config order, and slot j of the
    /// TextureStorage array matches material j.
    /// </summary>
    IEnumerator DownloadSwatches(string productID, Ar ar) {
        for (int i = 0; i < ar.models.Length; i++) {
            Model modelObj = ar.models[i];
      
            string name = modelObj.name;
            name = string.IsNullOrEmpty(name) ? "Object_" + i : name;
            ProductMaterial[] productMaterials = modelObj.productMaterials;
            GameObject modObj = modelController.ModelDict[name];
            TextureStorage[] tsArray = modelController.TextureDict[modObj];
            
            // Starts at 1 because slot 0 was already filled by DownloadTexture.
            for (int j = 1; j < productMaterials.Length; j++) {
                OnDownloadStep();
                yield return StartCoroutine(GetSwatch(modObj,productMaterials[j], tsArray, j, productID));
            }
        }
    }
    /// <summary>
    /// Prefetches the textures of every extra material that has a TextureStorage, then announces
    /// each storage. Listeners only hear about materials whose assets were already requested.
    /// </summary>
    IEnumerator DownloadTextures(string productID, Model[] models, Info info, ModelController modelController) {
   
        for (int i = 0; i < models.Length; i++) {
            Model modelObj = models[i];
            string name = modelObj.name;
            name = string.IsNullOrEmpty(name) ? "Object_" + i : name;
            ProductMaterial[] productMaterials = modelObj.productMaterials;
            GameObject modObj = modelController.ModelDict[name];

            // TEXTURES stored all in "productMaterials" array
            TextureStorage[] tsArray = modelController.TextureDict[modObj];
            
            for (int j = 1; j < productMaterials.Length; j++) {
                // Null slots are materials whose swatch failed in GetSwatch. They are neither
                // prefetched nor announced.
                if (tsArray[j] == null) continue;
                // try to get the texture saved in the rom, in case there is no connexion
                // if we do not do that, the user can change the swatch during the texture download
                // and update_textures can be canceled
                yield return StartCoroutine(GetTexturesInMemory(productMaterials[j]));

                // Raised after the prefetch of that material completes, one event per non-null
                // slot.
                OnNewTextureStorage(this, new NewStorageEventArg(tsArray[j]));
            }
           
        }
    }
    /// <summary>
    /// Requests the map that belongs to the material's shader type: metallic, specular or albedo.
    /// It then requests the lit albedo when one is set. Nothing is assigned to a material here.
    /// </summary>
    IEnumerator GetTexturesInMemory(ProductMaterial item) {
        ShaderType shaderMode = item.shader;
        ShaderValues shaderValues = item.shaderValues;
     
        // for perf don't store the texture but put in cache all textures
        switch (shaderMode) {
            // For the standard shaders, only the metallic or specular map is requested here, not
            // the albedo or other maps.
            case ShaderType.StandardMetallic:
                if (!string.IsNullOrEmpty(shaderValues.metallicMap)) {
                    yield return StartCoroutine(Download.LoadAssetInRom(shaderValues.metallicMap, true));
                }
                break;


            case ShaderType.StandardSpecular:
                if (!string.IsNullOrEmpty(shaderValues.specularMap)) {
                    yield return StartCoroutine(Download.LoadAssetInRom(shaderValues.specularMap, true));
                }
                break;

            case ShaderType.UnlitTexture:
                if (!string.IsNullOrEmpty(shaderValues.albedoMap)) {
                    yield return StartCoroutine(Download.LoadAssetInRom(shaderValues.albedoMap, true));
                }

                break;


            case ShaderType.UnlitTransparent:
                if (!string.IsNullOrEmpty(shaderValues.albedoMap)) {
                    yield return StartCoroutine(Download.LoadAssetInRom(shaderValues.albedoMap, true));
                }

                break;

        }//end switch shade
        // Unlike the checks above, only null skips this request. An empty string is still passed
        // on.
        string lightUrl = shaderValues.albedoMapLit;
        if (lightUrl != null) {
            yield return StartCoroutine(Download.LoadAssetInRom(lightUrl, true));
        }
    }
    /// <summary>
    /// Creates a material from a copy of the template that matches the shader type, fills it from
    /// the shader values, and passes it to actionMat. An unmatched shader type passes null.
    /// </summary>
    IEnumerator SetTexture(ProductMaterial item, System.Action<Material> actionMat) {
        ShaderType shaderMode = item.shader;
        Material newMat = null;

        ShaderValues shaderValues = item.shaderValues;
        Texture2D albedoTexture = null;
        Texture2D specMetTexture = null;
        switch (shaderMode) {
            // For the metallic setup, the gloss map keyword is enabled only when a map URL exists.
            // Otherwise a scalar metallic value is set if it is not infinite.
            case ShaderType.StandardMetallic:
                // instantiate otherwise there is a memory leak
                newMat = Instantiate(standardMetallic);
                // The keyword must be enabled for the shader to sample _MetallicGlossMap.
                if (!string.IsNullOrEmpty(shaderValues.metallicMap)) {
                    newMat.EnableKeyword("_METALLICGLOSSMAP");

                    yield return StartCoroutine(Download.LoadAsset(shaderValues.metallicMap, action => specMetTexture = action));
                    newMat.SetTexture("_MetallicGlossMap", specMetTexture);
                }
                else if (!float.IsInfinity(shaderValues.metallicValue)){
                    newMat.SetFloat("_Metallic", shaderValues.metallicValue);
                }
                // Both standard setups then share the albedo, colour, normal, detail and other
                // settings applied in SetStandardShader.
                yield return StartCoroutine(SetStandardShader(newMat, shaderValues, result => albedoTexture = result )); ;
                break;

            case ShaderType.StandardSpecular:
                // instantiate otherwise there is a memory leak
                newMat = Instantiate(standardSpecular);

                // specMetTexture = texture
                if (!string.IsNullOrEmpty(shaderValues.specularMap)) {
                    newMat.EnableKeyword("_SPECGLOSSMAP");

                    yield return StartCoroutine(Download.LoadAsset(shaderValues.specularMap, action => specMetTexture = action));
                    newMat.SetTexture("_SpecGlossMap", specMetTexture);
                    newMat.SetColor("_SpecColor", shaderValues.specularColour);
                }
                else {
                    // 1 array = 1 color
                    newMat.SetColor("_SpecColor", shaderValues.specularColour);
                }
                yield return StartCoroutine(SetStandardShader(newMat, shaderValues, result => albedoTexture = result )); ;
                break;

            // The unlit types set only _MainTex from albedoMap, and only when that URL is present.
            case ShaderType.UnlitTexture:
                // instantiate otherwise there is a memory leak
                newMat = Instantiate(unlitTexture);
                if (!string.IsNullOrEmpty(shaderValues.albedoMap)) {                
                    yield return StartCoroutine(Download.LoadAsset(shaderValues.albedoMap, action => albedoTexture = action));
                    newMat.SetTexture("_MainTex", albedoTexture);
                }

                break;

            case ShaderType.UnlitTransparent:
                // instantiate otherwise there is a memory leak
                newMat = Instantiate(unlitTransparent);
                if (!string.IsNullOrEmpty(shaderValues.albedoMap)) {             
                    yield return StartCoroutine(Download.LoadAsset(shaderValues.albedoMap, action => albedoTexture = action));
                    newMat.SetTexture("_MainTex", albedoTexture);

                }
                break;

        }//end switch shade
        
        // The lit albedo is requested for every shader type, so HandleLightCoroutine can switch to
        // it later. It is not assigned to the material here.
        string lightUrl = shaderValues.albedoMapLit;
        if (!string.IsNullOrEmpty(lightUrl)) {
           yield return StartCoroutine(Download.LoadAssetInRom(lightUrl, true));
        }

        // The callback runs once, after every download for this material has completed.
        if (actionMat != null)
            actionMat(newMat);
    }
    /// <summary>
    /// Applies the rendering mode, colours, scalar values and optional maps to a standard shader
    /// material. Each map is downloaded in turn and is only set, with its keyword, when its URL is
    /// present.
    /// </summary>
    IEnumerator SetStandardShader(Material newMat, ShaderValues shaderValues, System.Action<Texture2D> actionAlbedo) {

        // The enum value is stored as the shader's _Mode float. The blend state below must be set
        // to match, since it is not derived from _Mode by this code.
        int value = (int)(shaderValues.renderingMode);
        newMat.SetFloat("_Mode", value);
        // dependency with rendering mode
        if (shaderValues.renderingMode == RenderingMode.Transparent) {
            // Transparent mode uses premultiplied alpha blending (source One, destination
            // OneMinusSrcAlpha), turns off depth writes, and moves the material to the transparent
            // render queue.
            newMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
            newMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            newMat.SetInt("_ZWrite", 0);
            newMat.EnableKeyword("_ALPHAPREMULTIPLY_ON");
            newMat.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
        }
        // The albedo callback only runs when an albedo map exists, so the caller's texture
        // variable stays null otherwise.
        if (!string.IsNullOrEmpty(shaderValues.albedoMap)) {
            Texture2D tex = null;
            yield return StartCoroutine(Download.LoadAsset(shaderValues.albedoMap, action => tex = action));
            newMat.SetTexture("_MainTex", tex);
            newMat.SetTextureOffset("_MainTex", shaderValues.mapOffset);
            newMat.SetTextureScale("_MainTex", shaderValues.mapTiling);
            actionAlbedo(tex);
        }
        // White and black act as the unset defaults for the albedo and emission colours. Only
        // other colours are written to the material.
        if (shaderValues.albedoColour != Color.white) {
            newMat.SetColor("_Color", shaderValues.albedoColour);
        }
        // Each scalar below is applied only when it is not infinite, as in SetTexture.
        if (!float.IsInfinity(shaderValues.alphaCutoff)) {
            newMat.SetFloat("_Cutoff", shaderValues.alphaCutoff);
        }

        if (!float.IsInfinity(shaderValues.smoothnessValue)) {
            newMat.SetFloat("_Glossiness", shaderValues.smoothnessValue);
        }

        if (!float.IsInfinity(shaderValues.detailNormalValue)) {
            newMat.SetFloat("_DetailNormalMapScale", shaderValues.detailNormalValue);
        }

        // The UV set is always written, with no unset value.
        newMat.SetFloat("_UVSec", shaderValues.uvSet);

        // Emission is turned on by a non-black colour. An emission map alone, further down, does
        // not enable the keyword.
        if (shaderValues.emissionColour != Color.black) {
            newMat.EnableKeyword("_EMISSION");
            newMat.SetColor("_EmissionColor", shaderValues.emissionColour);
        }
        if (!string.IsNullOrEmpty(shaderValues.normalMap)) {
            newMat.EnableKeyword("_NORMALMAP");

            Texture2D tex = null;
            yield return StartCoroutine(Download.LoadAsset(shaderValues.normalMap, action => tex = action));
            newMat.SetTexture("_BumpMap", tex);

            if (!float.IsInfinity(shaderValues.bumpScale)) {
                newMat.SetFloat("_BumpScale", shaderValues.bumpScale);
            }
        }
        if (!string.IsNullOrEmpty(shaderValues.occlusionMap)) {
            Texture2D tex = null;
            yield return StartCoroutine(Download.LoadAsset(shaderValues.occlusionMap, action => tex = action));
            newMat.SetTexture("_OcclusionMap", tex);

            if (!float.IsInfinity(shaderValues.occlusionValue)) {
                newMat.SetFloat("_OcclusionStrength", shaderValues.occlusionValue);
            }
        }
        if (!string.IsNullOrEmpty(shaderValues.emissionMap)) {
            Texture2D tex = null;
            yield return StartCoroutine(Download.LoadAsset(shaderValues.emissionMap, action => tex = action));
            newMat.SetTexture("_EmissionMap", tex);

        }
        if (!string.IsNullOrEmpty(shaderValues.detailAlbedoMap)) {
            newMat.EnableKeyword("_DETAIL_MULX2");

            Texture2D tex = null;
            yield return StartCoroutine(Download.LoadAsset(shaderValues.detailAlbedoMap, action => tex = action));
            newMat.SetTexture("_DetailAlbedoMap", tex);
            newMat.SetTextureOffset("_DetailAlbedoMap",
                                        shaderValues.detailMapOffset);
            newMat.SetTextureScale("_DetailAlbedoMap",
                                    shaderValues.detailMapTiling);
        }
        if (!string.IsNullOrEmpty(shaderValues.detailNormalMap)) {
            // Detail albedo, detail normal and detail mask all share the _DETAIL_MULX2 keyword. It
            // is enabled once by whichever of them is present.
            if (!newMat.IsKeywordEnabled("_DETAIL_MULX2")) {
                newMat.EnableKeyword("_DETAIL_MULX2");
            }
            Texture2D tex = null;
            yield return StartCoroutine(Download.LoadAsset(shaderValues.detailNormalMap, action => tex = action));
            newMat.SetTexture("_DetailNormalMap", tex);
        }
        if (!string.IsNullOrEmpty(shaderValues.heightMap)) {
            newMat.EnableKeyword("_PARALLAXMAP");

            Texture2D tex = null;
            yield return StartCoroutine(Download.LoadAsset(shaderValues.heightMap, action => tex =action ));
            newMat.SetTexture("_ParallaxMap", tex);

            if (!float.IsInfinity(shaderValues.heightValue)) {
                newMat.SetFloat("_Parallax", shaderValues.heightValue);
            }
        }
        if (!string.IsNullOrEmpty(shaderValues.detailMaskMap)) {
            if (!newMat.IsKeywordEnabled("_DETAIL_MULX2")) {
                newMat.EnableKeyword("_DETAIL_MULX2");
            }

            Texture2D tex = null;
            yield return StartCoroutine(Download.LoadAsset(shaderValues.detailMaskMap, action => tex =action));
            newMat.SetTexture("_DetailMask", tex);
        }

    }
    /// <summary>
    /// Loads the 2x swatch for material j and stores a TextureStorage in slot j. When there is no
    /// swatch texture, an error is reported and the slot stays null.
    /// </summary>
    IEnumerator GetSwatch(GameObject modObj, ProductMaterial productMaterial, TextureStorage[] textureArray, int j, string productID) {
        string swatchUrl = productMaterial.swatchURL2x;
        Texture2D swatchTexture = null;
        if (!string.IsNullOrEmpty(swatchUrl)) {
            yield return StartCoroutine(Download.LoadAsset(swatchUrl, (value) => swatchTexture = value));
        }
        else {
            swatchUrl = productMaterial.swatch;
        }
        // This is reached when the 2x URL is empty, since only the plain swatch URL is kept then,
        // and also when the download returns nothing.
        if (swatchTexture == null) {
            Analytics.SendAnalytic("TrackError", new string[] { "Appname", "ProductId", "Message", "Class", "Method" }, new object[] {
                Singleton<AppController>.Instance.ApplicationName, productID, "Swatch texture is missing but the config defines multiple colors or textures",
                this.GetType().ToString(), "SetSwatches"});
            yield break;
        }
        // Same display name rule as DownloadTexture: lowercase, with underscores turned into
        // spaces.
        string tsName = productMaterial.name;
        if (tsName != null) {
            tsName = tsName.ToLower().Replace('_', ' ');
        }

            // The storage keeps the texture and the URL that was used, which is the 2x swatch URL
            // here.
            textureArray[j] = new TextureStorage(productMaterial, tsName, modObj, swatchTexture, swatchUrl);
    }

    #endregion
    #region Shadows
    /// <summary>
    /// Downloads the contact shadow mesh and attaches it to the unlit shadow, and to the light
    /// shadow when one exists. The result is false when the download returns no bytes.
    /// </summary>
    IEnumerator DownloadShadowModel(string productID,Ar arObject, GameObject shadow, GameObject shadowLight, 
            ModelController modelController, System.Action<bool> result) {
        string shadowUrl = arObject.contactShadowModelURL;
        byte[] bytes = null;
        // The same two boolean flags are passed as for the model meshes in LoadModelCoroutine.
        yield return StartCoroutine(Download.LoadAsset(shadowUrl, (value) => bytes = value, true,false));
        // On failure no MeshFilter is added, and the caller skips the shadow texture step.
        if (bytes == null) { result(false); yield break; }
        shadow.AddComponent<MeshFilter>().mesh = MeshSerializer.ReadMesh(bytes);
        if (shadowLight != null) {
            // The light shadow gets its own mesh, parsed again from the same bytes, rather than
            // sharing the first one.
            shadowLight.AddComponent<MeshFilter>().mesh = MeshSerializer.ReadMesh(bytes);
        }
        result(true);
    }

    /// <summary>
    /// Turns the shadow image into an alpha mask for the unlit shadow and gives the light shadow
    /// its own texture. It returns early, with no renderers set, when the main shadow texture does
    /// not load.
    /// </summary>
    IEnumerator DownloadShadowTexture(Ar arObject, GameObject shadow, GameObject shadowLight,
                                                 ModelController modelController) {
        string shadowUrl = arObject.contactShadowTextureURL;
        Texture2D texture = null;
        yield return StartCoroutine(Download.LoadAsset(shadowUrl, (value) => texture = value));
        if (texture == null) { yield break; }
        // need to copy, otherwise it's dispose as recyclable unused texture from network
        Material material = modelController.GetDefaultShadowMaterial();

        // The second URL is optional. When it is empty, textureLight stays null and the light
        // shadow is set up with no texture.
        string shadowUrl2 = arObject.contactShadowTextureURL2;
        Texture2D textureLight = null;
        if (!string.IsNullOrEmpty(shadowUrl2)) {
            yield return StartCoroutine(Download.LoadAsset(shadowUrl2, (value) => textureLight = value));
        }
        // The mask is built as a new RGBA32 texture of the same size without mipmaps. The
        // downloaded texture is only read from.
        Texture2D alphaTexture = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
        Color[] color = texture.GetPixels();
        Color[] tColor = new Color[color.Length];
        for (int i = 0; i < color.Length; i++) {
            // Alpha comes from the red channel minus 0.015, so a red of 0.5 gives an alpha of
            // 0.485. The RGB channels stay 0, because a new Color array starts at all zeros.
            tColor[i].a = color[i].r - 0.015f;
        }
        alphaTexture.SetPixels(tColor);
        alphaTexture.Apply();
        // The unlit shadow uses the default shadow material from the model controller, with the
        // mask as its texture.
        shadow.SetMeshRenderer(material, alphaTexture);

        if (shadowLight != null) {
            // The light shadow object stays inactive from creation, and its renderer is only
            // prepared here.
            shadowLight.SetMeshRenderer(modelController.GetLightShadowMaterial(), textureLight);
        }

        // The collider is added after the mesh filter, which holds the shadow mesh when this step
        // runs.
        shadow.AddComponent<BoxCollider>();
    }
    #endregion

    /// <summary>
    /// Collects the textures a material currently references so PressTexture can destroy them. The
    /// shader name selects the type-specific map, and the common standard maps are then checked for
    /// every shader.
    /// </summary>
    Texture[] GetAllTextures(Material material) {
        List<Texture> list = new List<Texture>();
        switch (material.shader.name) {
            case "Unlit/Texture":
                list.Add(material.mainTexture);
                break;
            case "Unlit/Transparent":
                list.Add(material.mainTexture);
                break;
            // The names match the built-in shaders behind the template materials. Any other shader
            // name only goes through the common checks.
            case "Standard":
                CheckForTexture(list, material, "_MetallicGlossMap");
                break;
            case "Standard (Specular setup)":
                CheckForTexture(list, material, "_SpecGlossMap");
                break;
        }
        // Runs for every shader, so unlit materials are also checked for _MainTex and the standard
        // map names.
        GetTexturesFromStandard(list, material);
        return list.ToArray();
    }
    /// <summary>
    /// Adds the texture bound to the named property only when it is non-null.
    /// </summary>
    void CheckForTexture(List<Texture> list, Material material, string texName) {
        var tex = material.GetTexture(texName);
        if (tex != null) {
            list.Add(material.GetTexture(texName));
        }
    }
    /// <summary>
    /// Checks the standard shader's shared map slots in a fixed order, skipping empty ones.
    /// </summary>
    void GetTexturesFromStandard(List<Texture> list, Material material) {
        CheckForTexture(list, material, "_MainTex");
        CheckForTexture(list, material, "_BumpMap");
        CheckForTexture(list, material, "_OcclusionMap");
        CheckForTexture(list, material, "_EmissionMap");
        CheckForTexture(list, material, "_DetailAlbedoMap");
        CheckForTexture(list, material, "_ParallaxMap");
        CheckForTexture(list, material, "_DetailMask");
    }

}
