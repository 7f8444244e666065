using UnityEngine;

/// <summary>
/// Provides an interface for listening to the target being scanned
/// </summary>
public interface IUserDefinedTargetFrameQualityListener
{
    void GetFrameQuality(int quality);
}
