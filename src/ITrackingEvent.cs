using System;
using UnityEngine;

/// <summary>
/// Provide an interface to subscribe events for the TrackerEventHandler
/// </summary>
public interface ITrackingEvent  {

    /// <summary>  Raised when tracking starts </summary>
    event Action OnTrackingFound;
    /// <summary> Raised when tracking was lost </summary>
    event Action OnTrackingLost;
    /// <summary> Returns if the value is set to tracking </summary>
    bool IsTracking{ get; }
}
