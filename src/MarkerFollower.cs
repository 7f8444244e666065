/// <summary>
/// States of the marker follower (see IMarkerFollower)
/// </summary>
public static class MarkerFollower
{
    public enum MarkerState { None, Rotate, Move, Release }
}
