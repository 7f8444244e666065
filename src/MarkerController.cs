using UnityEngine;

/// <summary>
/// Puts the product's container back to its start pose when a new product comes
/// </summary>
[DisallowMultipleComponent]
public class MarkerController : MonoBehaviour
{
    private Transform container;
    private Vector3 startPosition;
    private Quaternion startRotation;

    void Awake()
    {
        container = transform.Find("Container");
        startPosition = container.localPosition;
        startRotation = container.localRotation;
    }

    public void InitMarkerFollower(Ar ar)
    {
        container.localPosition = startPosition;
        container.localRotation = startRotation;
    }
}
