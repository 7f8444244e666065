/*
 * Moves the object far from the scene and fits its orthographic camera to the height of a sprite
 * shown by a child renderer.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FreezeCamera : MonoBehaviour
{
    public void Init(Sprite newSprite)
    {
        transform.position = new Vector3(5000, 5000, 5000);

        SpriteRenderer spriteRenderer = gameObject.GetComponentInChildren<SpriteRenderer>();
        spriteRenderer.sprite = newSprite;
        Rect rect = spriteRenderer.sprite.textureRect;
        float pixelsPerUnit = spriteRenderer.sprite.pixelsPerUnit;

        Camera cameraComponent = gameObject.GetComponent<Camera>();

        // Orthographic size is half the view height in units: a sprite 1024 pixels high at 100
        // pixels per unit gives 5.12.
        float orthographicSize = (rect.height / pixelsPerUnit) / 2;
        cameraComponent.orthographicSize = orthographicSize;
    }
}
