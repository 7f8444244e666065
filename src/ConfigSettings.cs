using System;

/// <summary>
/// The app's config.json, handed to every ISetFromConfig
/// </summary>
[Serializable]
public class ConfigSettings : IDisposable
{
    public string dataURL;
    public Features features = new Features();
    public Labels labels = new Labels();
    public Images images;
    public MarkerFiles markerfiles;

    /// <summary>
    /// The settings are read inside a using: drop them after it
    /// </summary>
    public void Dispose()
    {
        features = null;
        labels = null;
        images = null;
        markerfiles = null;
    }
}
