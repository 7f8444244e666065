/// <summary>
/// Four rendering modes, from opaque through cutout and fade to transparent.
/// </summary>
public enum RenderingMode {
    Opaque,
    Cutout,
    Fade,
    Transparent
}
