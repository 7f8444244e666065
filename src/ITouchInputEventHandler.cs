using System;
using UnityEngine;

/// <summary>
/// Provide a generic interface to events coming frame the framework
/// </summary>
public interface ITouchInputEventHandler  {

    event EventHandler<TapEventArg> OnTap;
    event Action OnGUIAction;

    void OnTouchDown(Vector3 position);
    void OnTouchDrag(Vector3 position);
    void OnTouchEnd(Vector3 position);
    void OnTouchStationary(Vector3 position);
    void OnPinch(Vector2 position, float magnitude);
}
