using UnityEngine;

/// <summary>
/// On each part of the product: the material it shows
/// </summary>
public class VisualModelController : MonoBehaviour
{
    public TextureStorage CurrentTextureStorage { get; set; }
}
