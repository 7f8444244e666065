using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The content server (stubs/ContentServer) on a copy of stubs/content, started once for all tests;
/// http_proxy points the app at it.
/// </summary>
public class Server : IDisposable
{
    public static string Content;
    private Process process;

    public Server()
    {
        string repo = Repo();
        Content = Path.Combine(Path.GetTempPath(), "jalrovex-content-" + Guid.NewGuid().ToString("N"));
        foreach (string file in Directory.GetFiles(Path.Combine(repo, "stubs", "content"), "*", SearchOption.AllDirectories))
        {
            string copy = Content + file.Substring(Path.Combine(repo, "stubs", "content").Length);
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        // The server's address is not chosen here. It is read back from the first line the server
        // prints.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "ContentServer.dll") + "\" \"" + Content + "\" 0");
        start.RedirectStandardOutput = true;
        process = Process.Start(start);
        // This blocks until the server prints its first line. If the server exits first, line is
        // null and the Substring below throws.
        string line = process.StandardOutput.ReadLine();
        Environment.SetEnvironmentVariable("http_proxy", "http://" + line.Substring(line.LastIndexOf(' ') + 1));
    }

    /// <summary>
    /// CallerFilePath is this file's path at build time. Two parent steps go from tests/App.cs to
    /// the repository root, so the sources must still be there when the tests run.
    /// </summary>
    private static string Repo([CallerFilePath] string source = null)
    {
        return Path.GetDirectoryName(Path.GetDirectoryName(source));
    }

    public void Dispose()
    {
        // The server is stopped before its content folder is removed.
        process.Kill();
        Directory.Delete(Content, true);
    }
}

[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<Server>
{
}

/// <summary>The app as a phone starts it, through the example's scenes, in a data folder of its own.</summary>
public static class App
{
    public static string NewDataFolder()
    {
        string data = Path.Combine(Path.GetTempPath(), "jalrovex-data-" + Guid.NewGuid().ToString("N"));
        // JALROVEX_DATA is process-wide, which is one reason the assembly turns off parallel
        // tests.
        Environment.SetEnvironmentVariable("JALROVEX_DATA", data);
        Host.Reset();
        return data;
    }

    /// <summary>Starts the app in a new data folder and waits for the catalogue.</summary>
    public static void Start()
    {
        NewDataFolder();
        Scenes.Register();
        Host.Start(AppController.InitialSceneName);
        // This waits until the discover scene is loaded and the catalogue web view sits on
        // AppController.
        Until(() => Application.loadedLevelName == AppController.DiscoverSceneName && GameObject.Find("AppController").GetComponent<UniWebView>() != null);
    }

    /// <summary>What the catalogue page sends: a queued action, then the message to fetch the queue.</summary>
    public static void Page(string action)
    {
        UniWebViewHost.Input(action);
        // The order matters: the action is queued first, then the page is asked to fetch the
        // queue.
        UniWebViewHost.Input("uniwebview://fetch_queue_message");
    }

    public static void Until(Func<bool> done)
    {
        // The test fails with "timed out" when Host.RunUntil gives false.
        Assert.True(Host.RunUntil(done, 20), "timed out");
    }

    public static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }
}
