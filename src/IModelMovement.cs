using UnityEngine;
/// <summary>
/// Abstraction for ModelMovement : 
/// </summary>
public interface IModelMovement
{
    void TouchDown(Vector3 position);
    /// <summary> Signaled from framework when detecting touchdrag </summary>
    void TouchDrag(Vector3 position);
    /// <summary> Signaled from framework when detecting touchend </summary>
    void TouchEnd(Vector3 position);
    void TouchStationary(Vector3 position);

    GameObject GetGameObject { get; }

    IMarkerFollower Marker { get; set; }

    /// <summary> Called when the downloading events finished </summary>
    void OnDownloadComplete();

    void Pinch(Vector2 position, float magnitude);
}
