using System;

/// <summary>
/// The "ar" part of a product's json: its parts and contact shadows
/// </summary>
[Serializable]
public class Ar
{
    public Model[] models = new Model[0];
    /// <summary>
    /// "two_state" when the product has a light
    /// </summary>
    public string mode;
    public bool useVerticalMovement;
    public string contactShadowModelURL;
    public string contactShadowTextureURL;
    public string contactShadowTextureURL2;
}
