/// <summary>
/// Shader kinds: none, standard metallic or specular, and unlit texture or transparent.
/// </summary>
public enum ShaderType {
    None,
    StandardMetallic,
    StandardSpecular,
    UnlitTexture,
    UnlitTransparent
}
