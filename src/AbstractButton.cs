/*
 * Base for toggleable UI buttons with optional sprite cycling. Init hides the object and fills
 * missing Button and Image references from the object and its children. SetButtonActive switches
 * the button and image together, and SetButtonSprite steps through the sprites array. Subclasses
 * override these methods, and Init must run before the others because they use the references it
 * may fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbstractButton : MonoBehaviour
{
    [SerializeField]
    protected Button button;

    [SerializeField]
    protected Sprite[] sprites;

    [SerializeField]
    protected Image image;

    /// <summary>
    /// Position in sprites of the sprite being shown; it starts at 0, matching the sprite Init
    /// shows.
    /// </summary>
    int index;

    [SerializeField]
    protected bool showItem;

    public virtual void Init() // in place of Awake. Called by Central Button Controller
    {
        gameObject.SetActive(false);

        if (button == null)
        {
            button = gameObject.GetComponent<Button>();
        }
        if (image == null)
        {
            image = gameObject.GetComponentInChildren<Image>();
        }
        if (sprites.Length > 0)
        {
            image.sprite = sprites[0];
        }
    }

    /// <summary>
    /// Turning off always applies. Turning on takes effect only when showItem is set; otherwise the
    /// current state is left unchanged.
    /// </summary>
    public virtual void SetButtonActive(bool value)
    {
        if (value == false)
        {
            button.interactable = value;
            button.enabled = value;
            image.enabled = value;
        }
        if (value == true && showItem)
        {
            button.interactable = value;
            button.enabled = value;
            image.enabled = value;
        }
    }

    public virtual void SetButtonSprite()
    {
        // Pre-increment, then wrap around: with three sprites the index goes 0, 1, 2, 0.
        if (++index == sprites.Length) { index = 0; }
        image.sprite = sprites[index];
    }

    public virtual void HandleOnProductReady(Ar obj)
    {
        
    }
}
