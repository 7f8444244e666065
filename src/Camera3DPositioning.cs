using UnityEngine;

/// <summary>
/// On the 3D camera: frames the product once it is ready
/// </summary>
public class Camera3DPositioning : MonoBehaviour
{
    private bool framed;

    public void Init()
    {
        framed = DownloadController.ModelReady && FrameProduct();
    }

    void Update()
    {
        if (!DownloadController.ModelReady)
        {
            framed = false;
        }
        else if (!framed)
        {
            framed = FrameProduct();
        }
    }

    private bool FrameProduct()
    {
        Transform container = Singleton<AppController>.Instance.ProductGameObject.transform.Find("Container");
        Renderer[] renderers = container.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0)
        {
            return false;
        }

        Bounds bounds = renderers[0].bounds;
        for (int i = 1; i < renderers.Length; i++)
        {
            bounds.Encapsulate(renderers[i].bounds);
        }

        // the sphere around the product fits in the narrower of the two fields of view
        Camera cam = GetComponent<Camera>();
        float halfFov = cam.fieldOfView * 0.5f * Mathf.Deg2Rad;
        halfFov = Mathf.Min(halfFov, Mathf.Atan(Mathf.Tan(halfFov) * cam.aspect));
        float distance = bounds.extents.magnitude / Mathf.Sin(halfFov);

        // along the camera's view direction, so it looks at the centre
        transform.position = bounds.center - transform.rotation * Vector3.forward * distance;
        return true;
    }
}
