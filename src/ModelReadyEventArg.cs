using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The product's parts are in the scene: each part with its material choices
/// </summary>
public class ModelReadyEventArg : System.EventArgs
{
    public GameObject parent;
    public IDictionary<GameObject, TextureStorage[]> dict;
    public string productID;

    public ModelReadyEventArg(GameObject parent, IDictionary<GameObject, TextureStorage[]> dict, string productID)
    {
        this.parent = parent;
        this.dict = dict;
        this.productID = productID;
    }
}
