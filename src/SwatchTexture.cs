/*
 * Holds one swatch option: its name, model name and three URLs, all fixed at construction. It also
 * holds settable slots for the loaded swatch sprite, the default and light textures, and the UI
 * button object.
 */
using System;
using UnityEngine;

[Serializable]
public class SwatchTexture
{
    /// <summary>
    /// Argument order matters: the third argument becomes UrlTexture for the default texture, and
    /// the fifth becomes UrlLightTexture.
    /// </summary>
    public SwatchTexture(string name, string urlSwatch, string urlTexture, string modelName, string urlLightTexture)
    {
        this.textureName = name;
        this.urlSwatchTextureUI = urlSwatch;
        this.modelName = modelName;
        this.urlDefaultTexture = urlTexture;
        this.urlLightTexture = urlLightTexture;
    }

    public Sprite SwatchTextureUI { get; set; }

    public string TextureName
    {
        get { return textureName; }
    }

    private string textureName;

    public string UrlSwatch
    {
        get { return urlSwatchTextureUI; }
    }

    private string urlSwatchTextureUI;

    public string ModelName
    {
        get { return modelName; }
    }

    private string modelName;

    public string UrlLightTexture
    {
        get { return urlLightTexture; }
    }

    private string urlLightTexture;

    /// <summary>
    /// Stays null until something assigns it.
    /// </summary>
    public Texture DefaultTexture { get; set; }

    public Texture LightTexture { get; set; }

    public string UrlTexture
    {
        get { return urlDefaultTexture; }
    }

    private string urlDefaultTexture;

    public GameObject ButtonObject { get; set; }
}
