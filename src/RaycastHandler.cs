using UnityEngine;

/// <summary>
/// Handler that checks a position and returns whether it is accepted
/// </summary>
public delegate bool RaycastHandler(Vector3 v);
