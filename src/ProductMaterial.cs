using System;

[Serializable]
public class ProductMaterial
{
    public string name;
    public ShaderType shader;
    public ShaderValues shaderValues = new ShaderValues();
    /// <summary>
    /// Hex colour (rrggbb) of the swatch when there is no swatch picture
    /// </summary>
    public string swatch;
    public string swatchURL2x;
}
