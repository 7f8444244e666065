using UnityEngine;
/// <summary>
/// Provide methods to rotate, move and release the followed marker
/// </summary>
public interface IMarkerFollower 
{
    /// <summary> Called when releasing Marker follower </summary>
    bool UpdateRelease(Transform containerTr, ref Vector3 position);
    
    void EnterRotate();
    /// <summary> Update rotating </summary>
    void UpdateRotate(DeviceOrientation currentOrientation, Transform containerTr, Vector3 currentPosition, Vector3 previousPosition);

    void EnterMovement(Vector3 position, Vector3 currentPosition);
    /// <summary> Update movement </summary>
    void UpdateMovement(DeviceOrientation currentOrientation, Transform containerTr, Vector3 currentPosition, Vector3 previousPosition);

    MarkerFollower.MarkerState SetStateFromTouchDown();

    void Pinch(Vector2 position, float magnitude);


}
