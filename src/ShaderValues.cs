/*
 * Plain serializable material settings. JSONSerialize fills them by field name: colours from [r,
 * g, b] or [r, g, b, a] arrays, and vectors from [x, y] arrays.
 */
using System;
using UnityEngine;

/// <summary>
/// Material settings of a product material. Floats left at infinity are not set on the material.
/// </summary>
[Serializable]
public class ShaderValues
{
    public RenderingMode renderingMode;
    public string albedoMap;
    public string albedoMapLit;
    public Color albedoColour = Color.white;
    public Vector2 mapTiling = Vector2.one;
    public Vector2 mapOffset;
    public string metallicMap;
    /// <summary>
    /// Infinity means "not given", since 0 is a real setting; a JSON value overwrites it.
    /// </summary>
    public float metallicValue = float.PositiveInfinity;
    public string specularMap;
    public Color specularColour = new Color(0.2f, 0.2f, 0.2f, 1f);
    public float smoothnessValue = float.PositiveInfinity;
    public float alphaCutoff = float.PositiveInfinity;
    public string normalMap;
    public float bumpScale = float.PositiveInfinity;
    public string heightMap;
    public float heightValue = float.PositiveInfinity;
    public string occlusionMap;
    public float occlusionValue = float.PositiveInfinity;
    public string emissionMap;
    public Color emissionColour = Color.black;
    public string detailMaskMap;
    public string detailAlbedoMap;
    public string detailNormalMap;
    public float detailNormalValue = float.PositiveInfinity;
    public Vector2 detailMapTiling = Vector2.one;
    public Vector2 detailMapOffset;
    /// <summary>
    /// Stays 0 when absent; unlike the other floats it has no infinity marker.
    /// </summary>
    public float uvSet;
}
