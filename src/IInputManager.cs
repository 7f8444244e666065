using UnityEngine;

/// <summary>
/// Abstraction for InputManager
/// Provides methods to register and unregister methods to the event
/// </summary>
public interface IInputManager
{
    void RegisterEvent(ITouchInputEventHandler listener);
    void UnregisterEvent(ITouchInputEventHandler listener);
    DeviceOrientation CurrentDeviceOrientation { get; }
}
