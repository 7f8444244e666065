using UnityEngine;
/// <summary>
/// Abstraction for classes that listen to an event in the TrackerEventHandler
/// </summary>
public interface ITrackingEventListener 
{
    void RegisterTrackingEvent(ITrackingEvent handler);
    void UnregisterTrackingEvent(ITrackingEvent handler);
}
