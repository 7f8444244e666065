using UnityEngine;

/// <summary>
/// Provides an interface to set configuration settings
/// </summary>
public interface ISetFromConfig
{
    void SetFromAppConfig(ConfigSettings config);
}
