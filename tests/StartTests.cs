using System.IO;
using UnityEngine;
using Xunit;

[Collection("server")]
public class StartTests
{
    [Fact]
    public void StartAppliesTheConfigAndOpensTheCatalogue()
    {
        App.Start();
        AppController app = AppController.Instance;
        Assert.Equal("Jalrovex", app.ApplicationName);
        Assert.Equal("http://jalrovex.example/data/", app.GetDataURL());
        Assert.Equal("Point the camera\nat the marker", Object.FindObjectOfType<AdviceText>().ScanAdviceLabel);
        Assert.Equal("http://content.example/data/index.html", app.GetComponent<UniWebView>().url);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "markers", "Jalrovex", "Jalrovex.xml")));
    }
}
