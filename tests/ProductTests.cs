/*
 * Checks the 3D product view against the sample product JSON, which is read with System.Text.Json
 * as the expected values. Each test opens a product through the catalogue page, waits until its
 * model is ready, then inspects the parts under AppController.Instance.ProductGameObject's
 * Container, their shaders and textures, the swatch buttons and the light toggle. Product writes
 * extra product files into the served content, so missing parts and failing swatches can be shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A sample product in 3D, its swatches and its light; what the app prints goes to log.
[Collection("server")]
public class ProductTests : IDisposable
{
    /// <summary>
    /// Maps the JSON's shader names to the names Unity reports for Material.shader.
    /// </summary>
    static readonly Dictionary<string, string> Shaders = new Dictionary<string, string> { { "StandardMetallic", "Standard" },
        { "StandardSpecular", "Standard (Specular setup)" }, { "UnlitTexture", "Unlit/Texture" }, { "UnlitTransparent", "Unlit/Transparent" } };
    const string UI = "AppController/EdgeUI/";
    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();

    public ProductTests() { Console.SetOut(log); }
    public void Dispose() { Console.SetOut(console); }

    static string Content(string url) { return Server.Content + url.Substring(6); }

    // the page is open and takes actions (after Back too)
    static void Catalogue()
    {
        UniWebViewHost.Input("uniwebview://webviewopened");
        App.Until(() => Application.loadedLevelName == AppController.DiscoverSceneName && !AppController.Instance.WebView.CallSentinel);
    }

    static void View3D(string id)
    {
        Catalogue();
        App.Page("{\"v2\":1,\"action\":\"view_3d\",\"id\":\"" + id + "\"}");
    }

    // until the product is ready; hands back the sample's "ar"
    static JsonElement View(string id)
    {
        JsonElement json = JsonDocument.Parse(File.ReadAllText(Server.Content + "/jalrovex.example/data/product/" + id + ".json")).RootElement;
        View3D(id);
        // Matching the product name as well tells this product apart from one loaded earlier in
        // the same test.
        App.Until(() => DownloadController.ModelReady && AppController.Instance.ProductGameObject.name == S(json.GetProperty("info"), "name"));
        return json.GetProperty("ar");
    }

    static string S(JsonElement e, string key) { return e.GetProperty(key).GetString(); }
    static Transform Part(string name) { return AppController.Instance.ProductGameObject.transform.Find("Container/" + name); }
    static Material Mat(string part) { return Part(part).GetComponent<Renderer>().sharedMaterial; }
    /// <summary>
    /// Textures are compared by their first pixel only, as Color32, so both sides are rounded to
    /// bytes.
    /// </summary>
    static Color32 Pixel(Texture t) { return ((Texture2D)t).GetPixels()[0]; }
    /// <summary>
    /// Loads the file behind a content URL; LoadImage resizes the 2×2 texture to the image's size.
    /// </summary>
    static Color32 Pixel(string url) { Texture2D t = new Texture2D(2, 2); t.LoadImage(File.ReadAllBytes(Content(url))); return Pixel(t); }

    /// <summary>
    /// The shader name must map from the JSON, and the albedo must match by first pixel. The
    /// metallic map is checked only when the JSON has one, and the _SPECGLOSSMAP keyword must be on
    /// exactly when the JSON has a specularMap.
    /// </summary>
    static void AssertMaterial(string part, JsonElement json)
    {
        JsonElement values = json.GetProperty("shaderValues"), metallic, specular;
        Assert.Equal(Shaders[S(json, "shader")], Mat(part).shader.name);
        Assert.Equal(Pixel(S(values, "albedoMap")), Pixel(Mat(part).mainTexture));
        if (values.TryGetProperty("metallicMap", out metallic)) Assert.Equal(Pixel(metallic.GetString()), Pixel(Mat(part).GetTexture("_MetallicGlossMap")));
        Assert.Equal(values.TryGetProperty("specularMap", out specular), Mat(part).IsKeywordEnabled("_SPECGLOSSMAP"));
    }

    /// <summary>
    /// Names of the direct children, in order.
    /// </summary>
    static string[] Names(string path) { return GameObject.Find(path).transform.Cast<Transform>().Select(t => t.name).ToArray(); }

    /// <summary>
    /// Only children whose names start with ButtonContainer_ count as swatch buttons.
    /// </summary>
    static string[] Buttons() { return Names(UI + "SwatchesObject/AppController").Where(n => n.StartsWith("ButtonContainer_")).ToArray(); }

    [Fact]
    public void View3DBuildsThePartsAndMaterialsFromTheProduct()
    {
        App.Start();
        JsonElement ar = View("chair");
        Assert.Equal(AppStateMachine.AppState.Scene3D, AppController.Instance.CurrentState);
        foreach (JsonElement model in ar.GetProperty("models").EnumerateArray())
        {
            string name = S(model, "name");
            // The expected vertex count is the .mesh file's first two bytes, read as an unsigned
            // 16-bit number. Each part is expected to show its first material at start.
            Assert.Equal(BitConverter.ToUInt16(File.ReadAllBytes(Content(S(model, "modelURL"))), 0), Part(name).GetComponent<MeshFilter>().mesh.vertexCount);
            AssertMaterial(name, model.GetProperty("productMaterials")[0]);
        }
        Assert.NotNull(Mat("ShadowUnlit").mainTexture);
        // An anchorMax of (1,1) means the loading bar is full.
        Assert.Equal(Vector2.one, App.Find<RectTransform>(UI + "LoadingBar/Loader").anchorMax);
    }

    [Fact]
    public void PressingASwatchGivesItsPartTheMaterialOfTheProductJson()
    {
        App.Start();
        // The second material of the first model, the blue one for the seat.
        JsonElement blue = View("chair").GetProperty("models")[0].GetProperty("productMaterials")[1];
        Texture old = Mat("seat").mainTexture;
        Assert.True(Host.Click("ColorBtn"));
        // The button name is the material name, lower-cased, with underscores turned into spaces:
        // Blue_Fabric gives ButtonContainer_blue fabric.
        Assert.True(Host.Click("ButtonContainer_" + S(blue, "name").ToLower().Replace('_', ' ')));
        App.Until(() => Part("seat").GetComponent<VisualModelController>().CurrentTextureStorage.ProductMaterialItem.name == "Blue_Fabric");
        AssertMaterial("seat", blue);
        // Unity's == reports a destroyed object as null, which is what this relies on.
        Assert.True(old == null, "old texture destroyed");
        Assert.Equal(AppStateMachine.AppState.Scene3D, AppController.Instance.CurrentState);
    }

    [Fact]
    public void TheLightSwapsEveryPartToItsLitTextureAndBack()
    {
        App.Start();
        IEnumerable<JsonElement> models = View("chair").GetProperty("models").EnumerateArray();
        // shows(key) is true when every part's main texture has the same first pixel as the image
        // under that key in the part's first material.
        Func<string, bool> shows = key => models.All(m => Pixel(Mat(S(m, "name")).mainTexture)
            .Equals(Pixel(S(m.GetProperty("productMaterials")[0].GetProperty("shaderValues"), key))));
        Assert.True(Host.Click("LightBtn"));
        App.Until(() => shows("albedoMapLit"));
        Assert.True(Host.Click("LightBtn"));
        App.Until(() => shows("albedoMap"));
    }

    [Fact]
    public void BackEmptiesThePanelAndASecondProductReplacesTheFirst()
    {
        App.Start();
        View("chair");
        Assert.True(Host.Click("ColorBtn"));
        Assert.True(Host.Click("BackBtn"));
        Catalogue();
        // After Back, the swatch panel keeps no buttons from the chair.
        Assert.Empty(Buttons());
        Assert.Null(GameObject.Find(UI + "LogoProductName"));
        View("lamp");
        // In Container the shadow part comes before the product's own parts.
        Assert.Equal(new[] { "ShadowUnlit", "lamp" }, Names("AppController/Nova Lamp/Container"));
        Assert.Equal(new[] { "ButtonContainer_black metal", "ButtonContainer_amber glass" }, Buttons());
    }

    // a product of the test's own, beside the samples: parts are (name, [(material name, swatch), ...])
    static void Product(string id, params object[] parts)
    {
        // parts alternates names and material lists: Product("halfbox", "cube", new[] { new[] {
        // "Teal", "ffffff" } }) writes one model named cube, with modelURL data/meshes/cube.mesh
        // and a single material named Teal.
        string data = "http://jalrovex.example/data/", models = "";
        for (int i = 0; i < parts.Length; i += 2)
        {
            string materials = "";
            // Each material uses UnlitTexture with the teal texture. A null name leaves out the
            // name key. A swatch containing "/" is a path under data/ written as swatchURL2x; any
            // other value goes into swatch as it stands.
            foreach (string[] m in (string[][])parts[i + 1])
                materials += (materials == "" ? "" : ",") + "{" + (m[0] == null ? "" : "\"name\":\"" + m[0] + "\",") + "\"shader\":\"UnlitTexture\",\"shaderValues\":{\"albedoMap\":\""
                    + data + "textures/trial_teal.png\"}," + (m[1].Contains("/") ? "\"swatchURL2x\":\"" + data + m[1] : "\"swatch\":\"" + m[1]) + "\"}";
            models += (models == "" ? "" : ",") + "{\"name\":\"" + parts[i] + "\",\"modelURL\":\"" + data + "meshes/" + parts[i] + ".mesh\",\"productMaterials\":[" + materials + "]}";
        }
        // The product's info name is its id, and the file stays in the shared content copy until
        // the fixture deletes it.
        File.WriteAllText(Server.Content + "/jalrovex.example/data/product/" + id + ".json", "{\"info\":{\"name\":\"" + id + "\"},\"ar\":{\"contactShadowModelURL\":\"" + data
            + "meshes/shadow.mesh\",\"contactShadowTextureURL\":\"" + data + "shadows/round_shadow.png\",\"models\":[" + models + "]}}");
    }

    [Fact]
    public void AMissingProductOrPartShowsTheMessageAndBadSwatchesAreDroppedTracked()
    {
        App.Start();
        // No product file is named nosuch, so the issue message appears and a TrackError event
        // naming the product is printed.
        View3D("nosuch");
        App.Until(() => GameObject.Find(UI + "IssueMessage") != null);
        Assert.Equal("A problem occured.\nThe product could not be downloaded", App.Find<Text>(UI + "IssueMessage/Text").text);
        Assert.Contains("engagement.track(\"TrackError\",{\"Appname\":\"Jalrovex\",\"Product\":\"nosuch\"", log.ToString());
        Assert.True(Host.Click("BackBtn"));
        // The second part, nosuch, is the missing one, and a missing part brings up the same
        // message.
        Product("halfbox", "cube", new[] { new[] { "Teal", "ffffff" } }, "nosuch", new[] { new[] { "Teal", "ffffff" } });
        View3D("halfbox");
        App.Until(() => GameObject.Find(UI + "IssueMessage") != null);
        Assert.True(Host.Click("BackBtn"));
        View("badswatch");
        // badswatch keeps only its orange button, and the failing swatch is tracked under Method
        // ButtonSwatchObject.
        Assert.Equal(new[] { "ButtonContainer_orange" }, Buttons());
        Assert.Contains("\"Method\":\"ButtonSwatchObject\"", log.ToString());
        Assert.True(Host.Click("BackBtn"));
        // a part whose swatches all fail, and a second colour without a name
        Product("oddbox", "cube", new[] { new[] { "Zed", "zz0000" }, new[] { "Gone", "swatches/none.png" } },
            "lamp", new[] { new[] { "Plain", "ffffff" }, new[] { null, "swatches/bad_orange.png" } });
        View("oddbox");
        // Both cube swatches fail, so cube adds no button. The lamp gives plain and the unnamed
        // colour, whose button name ends right after the underscore. Sorting keeps the check
        // independent of button order.
        Assert.Equal(new[] { "ButtonContainer_", "ButtonContainer_plain" }, Buttons().OrderBy(n => n));
        Assert.DoesNotContain("EXCEPTION", log.ToString());
    }
}
