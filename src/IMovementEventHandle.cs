using System;
using UnityEngine;

/// <summary>
/// Provide an interface for the behavior of raising events 
/// </summary>
public interface IMovementEventHandle{

    event Action OnMovementStarted;

}
