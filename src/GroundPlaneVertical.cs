using UnityEngine;

/// <summary>
/// Stands the ground plane upright for a product that moves on a wall
/// </summary>
public class GroundPlaneVertical : MonoBehaviour
{
    void Awake()
    {
        transform.rotation = Quaternion.Euler(90f, 0f, 0f);
    }
}
