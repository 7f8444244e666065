using UnityEngine;

/// <summary>
/// One material choice of a model part, with its swatch (a picture, or else a hex colour) and its button
/// </summary>
public class TextureStorage
{
    public TextureStorage(ProductMaterial productMaterial, string textureName, GameObject modelObject, Texture2D swatch, string swatchColor)
    {
        ProductMaterialItem = productMaterial;
        TextureName = textureName;
        ModelObject = modelObject;
        Swatch = swatch;
        SwatchColor = swatchColor;
    }

    public ProductMaterial ProductMaterialItem { get; private set; }

    public string TextureName { get; private set; }

    public GameObject ModelObject { get; private set; }

    public Texture2D Swatch { get; private set; }

    /// <summary>
    /// The swatch's url, or its colour as rrggbb when there is no swatch picture
    /// </summary>
    public string SwatchColor { get; private set; }

    public int ButtonInstanceID { get; set; }
}
