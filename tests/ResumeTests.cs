/*
 * Checks how the app reacts when the host pauses and then resumes it. A resume with an unchanged
 * config keeps the same AppController. A config whose file write time has moved makes the app go
 * back to the initial scene and reach the discover scene again. With cacheClean set, cache files
 * the run did not write are removed. A link opened while paused lands in the discover scene at
 * that link. Being in the xUnit "server" collection keeps these tests from running in parallel
 * with StartTests.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("server")]
public class ResumeTests
{
    static void Resume()
    {
        Host.Pause(true);
        Host.Pause(false);
    }

    static void ViewLamp()
    {
        App.Page("{\"v2\":1,\"action\":\"view_3d\",\"id\":\"lamp\"}");
        // Waiting on the product name as well as the ready flag ties the wait to the lamp page
        // just sent, not to any model.
        App.Until(() => DownloadController.ModelReady && AppController.Instance.ProductGameObject.name == "Nova Lamp");
    }

    [Fact]
    public void AResumeAfterTheConfigChangedStartsTheAppAgain()
    {
        App.Start();
        AppController first = AppController.Instance;
        Resume();
        // The condition never holds, so this just runs the host for the limit and gives the resume
        // time to act before the check.
        Host.RunUntil(() => false, 1);
        Assert.True(first == AppController.Instance, "unchanged config: nothing happens");

        string config = Path.Combine(Server.Content, "jalrovex.example", "v2", "live", "Jalrovex", "1.0", "config.json.gz");
        // Only the write time moves, one minute later, while the content stays the same; that
        // alone must count as a changed config.
        File.SetLastWriteTimeUtc(config, File.GetLastWriteTimeUtc(config).AddMinutes(1));
        Resume();
        // Unity's == reports a destroyed object as null, so this waits until the old controller is
        // gone.
        App.Until(() => first == null && Application.loadedLevelName == AppController.InitialSceneName);
        App.Until(() => Application.loadedLevelName == AppController.DiscoverSceneName && AppController.Instance.GetComponent<UniWebView>() != null);
        // The "r" format gives the RFC 1123 form, so the stored value must match the new write
        // time exactly.
        Assert.Equal(File.GetLastWriteTimeUtc(config).ToString("r"), PlayerPrefs.GetString("LAST-MODIFIED"));
    }

    [Fact]
    public void CacheCleanDeletesOnResumeWhatThisRunDidNotUse()
    {
        string cache = Path.Combine(App.NewDataFolder(), "Cache");
        Directory.CreateDirectory(cache);
        string unused = Path.Combine(cache, "unused");
        File.WriteAllText(unused, "x");
        File.SetLastWriteTimeUtc(unused, new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        PlayerPrefs.SetInt("cacheClean", 1);
        Scenes.Register();
        Host.Start(AppController.InitialSceneName);
        App.Until(() => Application.loadedLevelName == AppController.DiscoverSceneName);
        ViewLamp();
        // Every other file in the cache was written while viewing the lamp, so these are the ones
        // that must survive.
        string[] used = Array.FindAll(Directory.GetFiles(cache), f => f != unused);

        Resume();
        App.Until(() => !File.Exists(unused));
        Host.RunFrames(used.Length + 5);
        // Without this check an empty array would pass the All check below with nothing tested.
        Assert.NotEmpty(used);
        Assert.All(used, f => Assert.True(File.Exists(f)));
    }

    [Fact]
    public void ALinkWhilePausedLeavesTheProductForTheCatalogueAtTheLink()
    {
        App.Start();
        ViewLamp();
        string link = "http://content.example/data/index.html#catalogue/lamps";
        Host.Pause(true);
        NativeBridge.OpenLink(link);
        Host.Pause(false);
        App.Until(() => Application.loadedLevelName == AppController.DiscoverSceneName);
        Assert.Equal(link, AppController.Instance.GetComponent<UniWebView>().url);
        Assert.Equal(AppStateMachine.AppState.Discover, AppController.Instance.CurrentState);
    }
}
