/*
 * Spins an image about its z axis at angle degrees per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinningLoader : MonoBehaviour
{

    [SerializeField]
    private Image image;

    [SerializeField]
    private float angle = 1.0f;

    private void Update()
    {
        image.rectTransform.Rotate(Vector3.forward, angle * Time.deltaTime);
    }

}
