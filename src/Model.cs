using System;

/// <summary>
/// One part of a product (wheel, stand ...) and its material choices
/// </summary>
[Serializable]
public class Model
{
    public string name;
    public string modelURL;
    public ProductMaterial[] productMaterials = new ProductMaterial[0];
}
