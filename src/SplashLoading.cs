/*
 * Builds a row of identical images and animates a highlight moving along them in a loop. Awake
 * creates amountOfItems child images under a horizontal layout and lights the first. Each frame,
 * Update fades the lit image (lerpDown) toward basicColor and the next one (lerpUp) toward
 * onColor. Once both arrive, the pair moves one step to the right.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SplashLoading : MonoBehaviour
{

    [SerializeField] private int amountOfItems;

    [SerializeField] private Color onColor = Color.white;

    [SerializeField] private Color basicColor = Color.black;

    [SerializeField] private Sprite sprite;

    [SerializeField] private float speed = 20f;

    [SerializeField] private float margin = 1f;

    /// <summary>
    /// Position of the image currently fading down; it wraps to 0 after the last item.
    /// </summary>
    private int index = 0;

    private List<Image> images;

    private Image lerpDown;
    private Image lerpUp;

    void Awake()
    {
        // Checking error status
        if (amountOfItems < 2)
        {
            Debug.LogWarning("Not enough amount of items to be considered");
            // Leaves lerpDown and lerpUp null, so Update does nothing.
            return;
        }
        // Adding layout component to align the items
        HorizontalLayoutGroup hlg = gameObject.AddComponent<HorizontalLayoutGroup>();
        hlg.spacing = margin;

        //managing array of images
        images = new List<Image>();
        RectTransform parent = GetComponent<RectTransform>();

        for (int i = 0; i < amountOfItems; i++)
        {
            //instantiate game object to align object layout
            GameObject go = new GameObject("Item_" + i);
            RectTransform rect = go.AddComponent<RectTransform>();
            rect.SetParent(parent);
            rect.localScale = Vector3.one;
            //instantiate image to check color lerping
            Image image = go.AddComponent<Image>();
            images.Add(image);
            image.preserveAspect = true;
            image.sprite = sprite;
            image.color = basicColor;
        }

        lerpDown = images[index];
        lerpDown.color = onColor;
        lerpUp = images[index + 1];
    }

    void Update()
    {
        if (lerpDown == null || lerpUp == null)
            return;

        // getting current objects colors
        Color c0 = lerpDown.color;
        Color c1 = lerpUp.color;

        // Unity's Color equality is approximate, so the repeated lerps eventually satisfy it.
        if (c0 == basicColor && c1 == onColor)
        {
            if (++index == amountOfItems)
                index = 0;

            lerpDown = images[index];
            // Wraps the target: with 4 items, index 3 pairs with images[0].
            lerpUp = index == amountOfItems - 1 ? images[0] : images[index + 1];
        }
        else
        {
            // Lerp clamps t to 1: at 60 fps with speed 20, t is about 0.33, so each step closes a
            // third of the gap.
            float t = Time.deltaTime * speed;
            c0 = Color.Lerp(c0, basicColor, t);
            lerpDown.color = c0;

            c1 = Color.Lerp(c1, onColor, t);
            lerpUp.color = c1;
        }

    }
}
