using System;
using UnityEngine;

/// <summary>
/// Provide an interface for controller to invoke user interface component
/// </summary>
public interface IGUIControl
{
    event EventHandler<PredicateEventArg> OnLightPress;
    event EventHandler<PredicateEventArg> OnTapUIController;

    bool IsLightOn{ get; }
    void SetMessage(string message);
}
