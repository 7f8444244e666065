using UnityEngine;

/// <summary>
/// Provide methods to register and unregister a movement event
/// </summary>
public interface IMovementEventListener{
    
    void RegisterMovementEvent(IMovementEventHandle handle);
    void UnregisterMovementEvent(IMovementEventHandle handle);
}
