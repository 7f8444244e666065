using UnityEngine;

/// <summary>
/// Update check key events
/// </summary>
public interface IInput{

    void Update();

}
