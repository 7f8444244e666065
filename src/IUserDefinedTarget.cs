using System;

/// <summary>
/// Provide an interface to subscribe in the events of the UserDefiniedEventHandler
/// </summary>
public interface IUserDefinedTarget
{
    event Action<int> OnFrameQualityModified;
    event Action<Vuforia.ObjectTracker> OnImageTargetInitialized;
}
