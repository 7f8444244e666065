/*
 * Tests the app's building blocks one at a time: the StateMachine base, JSON parsing and
 * JSONSerialize, FreezeView saving and reading, MeshSerializer, Helper.ParseInfoFile and
 * Download.LoadAsset. Sample files come from the server fixture's content copy. Coroutine APIs run
 * on a throwaway Runner and are polled with App.Until, and tests that touch saved data first
 * switch to a new data folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Globalization;
using JSON;
using UnityEngine;
using Xunit;
using S = CoreTests.Machine.S;

[Collection("server")]
public class CoreTests
{
    /// <summary>
    /// An empty component, used only to host coroutines.
    /// </summary>
    public class Runner : MonoBehaviour { }

    /// <summary>
    /// The smallest StateMachine: from A only B is allowed, from B only A, and from C only A. ExitA
    /// and EnterB record the calls the test expects the base class to make, each given the other
    /// state.
    /// </summary>
    public class Machine : StateMachine
    {
        public enum S { None, A, B, C }
        public List<string> Calls = new List<string>();

        private void Awake()
        {
            InitializeStateMachineWithTransitions(false, false);
            CreateNewStateWithTransitions(S.A, new Enum[] { S.B });
            CreateNewStateWithTransitions(S.B, new Enum[] { S.A });
            CreateNewStateWithTransitions(S.C, new Enum[] { S.A });
        }

        /// <summary>
        /// force lets a change through even when the transition is not listed.
        /// </summary>
        public void Go(S state, bool force = false) { ChangeCurrentState(state, force); }

        protected void ExitA(Enum next) { Calls.Add("ExitA " + next); }

        protected void EnterB(Enum old) { Calls.Add("EnterB " + old); }
    }

    private static string Sample(string path)
    {
        return Path.Combine(Server.Content, "jalrovex.example", path);
    }

    // runs a coroutine until it hands on its result
    private static T Load<T>(Func<Action<T>, IEnumerator> routine)
    {
        // The separate done flag ends the wait even when the result is null, as for a failed
        // download; if the callback never comes, App.Until fails the test as timed out.
        bool done = false;
        T value = default(T);
        new GameObject("runner").AddComponent<Runner>().StartCoroutine(routine(v => { value = v; done = true; }));
        App.Until(() => done);
        return value;
    }

    [Fact]
    public void StateMachineExitsThenEntersAndRefusesUnlistedUnlessForced()
    {
        App.NewDataFolder();
        Machine m = new GameObject("machine").AddComponent<Machine>();
        // Trace: from None, Go(A) leaves PreviousState at None. Go(C) is refused because A lists
        // only B, so A stays. Go(B) runs ExitA with B, then EnterB with A. The forced Go(C)
        // succeeds even though B lists only A.
        m.Go(S.A);
        Assert.Equal(S.None, m.PreviousState);
        m.Go(S.C);
        Assert.Equal(S.A, m.CurrentState);
        m.Go(S.B);
        Assert.Equal(new[] { "ExitA B", "EnterB A" }, m.Calls);
        Assert.Equal(S.A, m.PreviousState);
        m.Go(S.C, true);
        Assert.Equal(S.C, m.CurrentState);
    }

    [Fact]
    public void JsonParsesAndBadTextGivesNull()
    {
        JSONObject json = JSONObject.Parse("{\"a\":{\"b\":\"c\"},\"l\":[\"x\"]}");
        Assert.Equal("c", json.GetObject("a").GetString("b"));
        Assert.Equal("x", json.GetArray("l")[0].Str);
        // Text that is not JSON gives null rather than an exception.
        Assert.Null(JSONObject.Parse("<html>"));
    }

    [Fact]
    public void FreezeViewJsonReadBackByFreezeDataAndHelper()
    {
        App.NewDataFolder();
        Camera camera = new GameObject("camera").AddComponent<Camera>();
        camera.transform.position = new Vector3(1.5f, 2f, -3.5f);
        camera.transform.rotation = Quaternion.Euler(10f, 20f, 0f);
        FreezeView view = new FreezeView();
        // saved in a comma-decimal language, read after the phone switched to English
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Under de-DE, 1.5 is written 1,5, so reading the data under en-US shows whether the
        // numbers are stored independent of culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // The same camera transform is passed in both places, so the stored pose is the camera's
        // own.
        view.GetTransforms(camera.transform, camera.transform, camera.projectionMatrix);
        // A 4×4 texture is given as the picture, and the width of 4 read back shows it was saved.
        view.FreezeViewCallback(new Texture2D(4, 4));
        view.SaveData();
        CultureInfo.CurrentCulture = new CultureInfo("en-US");

        FreezeData data = null;
        new FreezeView().GetItems(new GameObject("items").AddComponent<Runner>(), d => data = d);
        App.Until(() => data != null);
        // The culture is restored as soon as reading is done, before the assertions run.
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(4, data.Picture.texture.width);
        Matrix4x4 read = data.GetMatrix4x4();
        // Walks all 16 entries row by row; for example, i = 6 compares row 1, column 2. The
        // entries must match exactly.
        for (int i = 0; i < 16; i++)
        {
            Assert.Equal(camera.projectionMatrix[i / 4, i % 4], read[i / 4, i % 4]);
        }
        Assert.Equal(camera.fieldOfView, data.GetFOV(), 3);
        // Unity's == on Vector3 and Quaternion allows tiny float differences. Rotation is compared
        // as a Quaternion rebuilt from the stored angles, since one rotation can be written with
        // different Euler angles.
        Assert.True(camera.transform.position == Helper.ConvertJsonKeyToVector3(data.Json, FreezeView.CamPosition));
        Assert.True(camera.transform.rotation == Quaternion.Euler(Helper.ConvertJsonKeyToVector3(data.Json, FreezeView.CamRotation)));
    }

    [Fact]
    public void JsonSerializeFillsConfigAndProductAndKeepsDefaults()
    {
        // The config sample is gzip-compressed, so it is read through a GZipStream.
        string text = new StreamReader(new GZipStream(File.OpenRead(Sample("v2/live/Jalrovex/1.0/config.json.gz")), CompressionMode.Decompress)).ReadToEnd();
        ConfigSettings config = (ConfigSettings)JSONSerialize.Deserialize(typeof(ConfigSettings), text);
        Assert.True(config.features.use3D && config.features.freezemode && !config.features.useCloudReco);
        Assert.Equal("Jalrovex/Jalrovex.xml", config.markerfiles.markerXmlURL);

        // as DownloadController reads a product
        JSONObject product = JSONObject.Parse(File.ReadAllText(Sample("data/product/chair.json")));
        // As in the app, info and ar are cut out of the product, turned back into text and
        // deserialized separately.
        Info info = (Info)JSONSerialize.Deserialize(typeof(Info), product.GetObject("info").ToString());
        Ar ar = (Ar)JSONSerialize.Deserialize(typeof(Ar), product.GetObject("ar").ToString());
        Assert.Equal("Oslo Chair", info.name);
        Assert.Equal("two_state", ar.mode);
        ProductMaterial[] seat = ar.models[0].productMaterials;
        Assert.Equal(ShaderType.StandardSpecular, seat[2].shader);
        Assert.Equal(RenderingMode.Transparent, seat[2].shaderValues.renderingMode);
        Assert.Equal(new Color(1f, 0.9f, 0.9f, 1f), seat[0].shaderValues.albedoColour);
        Assert.Equal(new Vector2(2f, 2f), seat[0].shaderValues.mapTiling);
        ShaderValues unset = seat[1].shaderValues; // absent keys
        // Keys absent from the JSON keep the class defaults, and for metallicValue that default is
        // positive infinity.
        Assert.Equal(float.PositiveInfinity, unset.metallicValue);
        Assert.Equal(Color.white, unset.albedoColour);
        Assert.Equal(Vector2.one, unset.mapTiling);
    }

    /// <summary>
    /// Each row gives the vertex count, index count and bounds height. The indices form a triangle
    /// list, so 144 indices are 48 triangles and 18 are 6.
    /// </summary>
    [Theory]
    [InlineData("chair_legs", 96, 144, 40f)] // normals and uv
    [InlineData("lamp", 16, 18, 60f)]        // uv only
    public void MeshSerializerReadsSampleMeshes(string name, int vertices, int indices, float height)
    {
        Mesh mesh = MeshSerializer.ReadMesh(File.ReadAllBytes(Sample("data/meshes/" + name + ".mesh")));
        Assert.Equal(vertices, mesh.vertexCount);
        Assert.Equal(indices, mesh.triangles.Length);
        // Every index must point at an existing vertex.
        Assert.All(mesh.triangles, i => Assert.InRange(i, 0, vertices - 1));
        Assert.Equal(height, mesh.bounds.size.y);
    }

    [Fact]
    public void ParseInfoFileReadsInfo()
    {
        Dictionary<string, string> info = Helper.ParseInfoFile(Resources.Load("Info").ToString());
        Assert.Equal("Jalrovex", info["App Name"]);
        Assert.Equal("1.0", info["App Version"]);
        // A key with nothing after it is kept with an empty string as its value.
        Assert.Equal("", info["Facebook ID"]);
    }

    [Fact]
    public void DownloadCachesAndHandsOnNullOnFailure()
    {
        App.NewDataFolder();
        string url = "http://jalrovex.example/data/textures/chair_seat_red.png";
        Assert.NotNull(Load<Texture2D>(done => Download.LoadAsset(url, done)));
        Assert.Null(Load<byte[]>(done => Download.LoadAsset("http://jalrovex.example/data/none.png", done, true, false)));
        // The proxy is pointed at port 1 on this machine, where the content server is not. Because
        // the variable is process-wide, finally restores the fixture's value for later tests.
        string proxy = Environment.GetEnvironmentVariable("http_proxy");
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:1");
        try
        {
            // With the flags true, true, the bytes of the earlier download come back, equal to the
            // sample file; with false, false, the failed request gives null.
            Assert.Equal(File.ReadAllBytes(Sample("data/textures/chair_seat_red.png")), Load<byte[]>(done => Download.LoadAsset(url, done, true, true)));
            Assert.Null(Load<byte[]>(done => Download.LoadAsset(url, done, false, false)));
        }
        finally
        {
            Environment.SetEnvironmentVariable("http_proxy", proxy);
        }
    }
}
