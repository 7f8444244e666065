/*
 * Collects the Image components on the direct children, gives them the start color, then fades all
 * of them together each frame between the start and end colors.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// UI Component that performs an animation between one color and other
/// </summary>
public class UICornerFX : MonoBehaviour
{
    [SerializeField]
    Color startColor = Color.white;

    [SerializeField]
    Color endColor = Color.black;

    [SerializeField]
    float speed = 1f;

    /// <summary>
    /// Stays 0 until Init runs, so Update loops over nothing and never touches the unset corners
    /// array.
    /// </summary>
    int length = 0;

    Graphic[] corners;

    public void Init()
    {
        System.Collections.Generic.List<Graphic> tmpList = new System.Collections.Generic.List<Graphic>();
        foreach (Transform child in transform)
        {
            // Only direct children are scanned, and only Image graphics are kept.
            Graphic graphic = child.GetComponent<Image>();
            if (graphic != null)
            {
                tmpList.Add(graphic);
            }
        }
        corners = tmpList.ToArray();

        for (int i = 0; i < corners.Length; i++)
        {
            corners[i].color = startColor;
        }

        length = corners.Length;
    }

    private void Update()
    {
        // Goes from 0 to 1 and back, once each way per speed seconds; e.g. speed 2 at time 3 gives
        // PingPong 1, amount 0.5.
        float amount = Mathf.PingPong(Time.time, speed) / speed;

        Color lerpedColor = Color.Lerp(startColor, endColor, amount);

        for (int i = 0; i < length; i++)
        {
            corners[i].color = lerpedColor;
        }
    }
}
