/// <summary>
/// Orientation used for the web view
/// </summary>
public enum UniWebViewOrientation
{
    Portrait,
    LandScape
}
