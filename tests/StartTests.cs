/*
 * Checks app start-up from the initial scene. It covers the default config being applied, a
 * failing config address, a config without the freeze image key, a start with no network, and
 * launch parameters that override the addresses while cacheClear empties the cache. Each test sets
 * PlayerPrefs, and sometimes files under Server.Content, before calling Launch, so the start sees
 * them. Launch registers the scenes and then starts the host at the initial scene.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// What the app prints goes to log.
[Collection("server")]
public class StartTests : IDisposable
{
    /// <summary>
    /// Kept so Dispose can put back the writer the process had, since Console.Out is shared by
    /// everything in the process.
    /// </summary>
    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so each test's log starts empty.
    /// </summary>
    public StartTests() { Console.SetOut(log); }
    public void Dispose() { Console.SetOut(console); }

    [Fact]
    public void StartAppliesTheConfigAndOpensTheCatalogue()
    {
        App.Start();
        AppController app = AppController.Instance;
        Assert.Equal("Jalrovex", app.ApplicationName);
        Assert.Equal("http://jalrovex.example/data/", app.GetDataURL());
        Assert.Equal("Point the camera\nat the marker", Object.FindObjectOfType<AdviceText>().ScanAdviceLabel);
        Assert.Equal("http://content.example/data/index.html", app.GetComponent<UniWebView>().url);
        App.Until(() => File.Exists(Path.Combine(Application.persistentDataPath, "markers", "Jalrovex", "Jalrovex.xml")));
    }

    // The TrackError goes out before the message: a throw in it would leave the message unshown.
    [Fact]
    public void AFailingConfigAddressShowsTheNetworkIssue()
    {
        App.NewDataFolder();
        // Launch parameters are key=value pairs joined by ';', as the two-pair string in the last
        // test shows.
        PlayerPrefs.SetString("launchParams", "configURL=http://jalrovex.example/missing.json.gz");
        Launch();
        Text issue = Object.FindObjectOfType<IssueMessage>().GetComponentInChildren<Text>();
        App.Until(() => issue.text == "Network issue" && issue.gameObject.activeInHierarchy);
        // The extra frames let any later scene change or exception show up before the asserts.
        Host.RunFrames(30);
        Assert.Equal(AppController.InitialSceneName, Application.loadedLevelName);
        Assert.DoesNotContain("EXCEPTION", log.ToString());
    }

    [Fact]
    public void AConfigWithoutTheFreezeImageFetchesNone()
    {
        App.NewDataFolder();
        string sample = Path.Combine(Server.Content, "jalrovex.example", "v2", "live", "Jalrovex", "1.0", "config.json.gz");
        string text = new StreamReader(new GZipStream(File.OpenRead(sample), CompressionMode.Decompress)).ReadToEnd();
        string config = Path.Combine(Server.Content, "jalrovex.example", "nofreeze", "config.json.gz");
        Directory.CreateDirectory(Path.GetDirectoryName(config));
        // Disposing the writer flushes and closes the gzip stream; without it the written file
        // would be cut short.
        using (StreamWriter writer = new StreamWriter(new GZipStream(File.Create(config), CompressionMode.Compress)))
        {
            // The pattern drops the key, its value up to the next comma and that comma:
            // "freezeNoImageSavedURL":"a.png","b":1 becomes "b":1.
            writer.Write(Regex.Replace(text, "\"freezeNoImageSavedURL\":[^,]*,", ""));
        }
        PlayerPrefs.SetString("launchParams", "configURL=http://jalrovex.example/nofreeze/config.json.gz");
        Launch();
        App.Until(() => Application.loadedLevelName == AppController.DiscoverSceneName);
        Host.RunUntil(() => false, 1);
        Assert.Null(AppController.Instance.transform.Find("EdgeUI/FreezeIssue").GetComponent<Image>().sprite);
    }

    [Fact]
    public void WithoutNetworkOnlyTheAlertShows()
    {
        string proxy = Environment.GetEnvironmentVariable("http_proxy");
        App.NewDataFolder();
        // Clearing http_proxy is how this test takes the network away. The finally restores it
        // even if the wait throws, so later tests still reach the server.
        Environment.SetEnvironmentVariable("http_proxy", null);
        try
        {
            Launch();
            App.Until(() => GameObject.Find("AppController").GetComponent<UniWebView>() != null);
            Host.RunFrames(30);
        }
        finally
        {
            Environment.SetEnvironmentVariable("http_proxy", proxy);
        }
        Assert.Null(AppController.Instance.LayoutURL);
        // No LAST-MODIFIED means no config was taken in.
        Assert.False(PlayerPrefs.HasKey("LAST-MODIFIED"));
        Assert.Equal(AppController.InitialSceneName, Application.loadedLevelName);
    }

    [Fact]
    public void LaunchParamsOverrideTheAddressesAndCacheClearEmptiesTheCache()
    {
        string data = App.NewDataFolder();
        string config = Path.Combine(Server.Content, "jalrovex.example", "other", "config.json.gz");
        Directory.CreateDirectory(Path.GetDirectoryName(config));
        File.Copy(Path.Combine(Server.Content, "jalrovex.example", "v2", "live", "Jalrovex", "1.0", "config.json.gz"), config, true);
        // This write time comes back through the served config as "Wed, 01 Jan 2020 00:00:00 GMT",
        // which the assert below expects.
        File.SetLastWriteTimeUtc(config, new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        Directory.CreateDirectory(Path.Combine(data, "Cache"));
        File.WriteAllText(Path.Combine(data, "Cache", "old"), "x");
        PlayerPrefs.SetString("launchParams", "configURL=http://jalrovex.example/other/config.json.gz;dataURL=shop/");
        PlayerPrefs.SetInt("cacheClear", 1);
        Launch();
        App.Until(() => Application.loadedLevelName == AppController.DiscoverSceneName);
        Assert.Equal("Wed, 01 Jan 2020 00:00:00 GMT", PlayerPrefs.GetString("LAST-MODIFIED"));
        Assert.Equal("http://jalrovex.example/shop/", AppController.Instance.GetDataURL());
        Assert.False(File.Exists(Path.Combine(data, "Cache", "old")));
    }

    static void Launch()
    {
        // The scenes must be registered before the host can start the initial scene by name.
        Scenes.Register();
        Host.Start(AppController.InitialSceneName);
    }
}
