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
    /// Nothing to release: the settings are plain data read inside a using
    /// </summary>
    public void Dispose()
    {
    }
}
