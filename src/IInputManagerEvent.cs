/*
 * Receives the touch phases as 3D positions, and pinches as a 2D position plus a magnitude.
 */
using UnityEngine;

/// <summary>
/// InputManager events
/// </summary>
public interface IInputManagerEvent
{
    void TouchDown(Vector3 vec);
    void TouchDrag(Vector3 vec);
    void TouchEnd(Vector3 vec);
    void TouchStationary(Vector3 vec);

    void Pinch(Vector2 position, float magnitude);

}
