/*
 * Color-switch button that stays hidden until a model is ready, and that shows only when some
 * model object has more than one texture set.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorButton : AbstractButton
{
    public override void Init()
    {
       button.enabled = false;
      base.Init();
    }

    public void HandleOnModelReady(IDictionary<GameObject, TextureStorage[]> dict)
    {

        // The button is enabled but left non-interactive and without its image; a later
        // SetButtonActive(true) reveals it when showItem is set.
        Helper.SetActiveWithCheck(gameObject, true);
        button.enabled = true;
        button.interactable = false;
        image.enabled = false;
        foreach (KeyValuePair<GameObject, TextureStorage[]> kvp in dict)
        {
            TextureStorage[] textures = (TextureStorage[])kvp.Value;
            if (textures.Length > 1)
            {
                showItem = true;
                break;
            }
        }
    }

    public void HandleOnQuit()
    {
		button.enabled = false;
		showItem = false;
        Helper.SetActiveWithCheck(gameObject , false);
    }

    public void SetButtonLocalisation(string colorMessage)
    {
    }
}
