using System;
using UnityEngine;

/// <summary>
/// Tells when the AR camera comes too close to the product, and when it no longer is
/// </summary>
public class MiniMode : MonoBehaviour
{
    public event Action<bool> OnMiniMode = (bool value) => { };

    [SerializeField]
    private float minDistance = 0.3f;

    private Transform container;
    private bool isMiniMode;

    void Update()
    {
        AppController controller = Singleton<AppController>.Instance;
        GameObject arCamera = controller.arCamera;
        bool tooClose = false;

        // only while the product is shown on the marker
        if (arCamera != null && controller.CurrentState == AppStateMachine.AppState.SceneAR)
        {
            if (container == null)
            {
                container = controller.ProductGameObject.transform.Find("Container");
            }
            tooClose = Vector3.Distance(arCamera.transform.position, container.position) < minDistance;
        }

        if (tooClose != isMiniMode)
        {
            isMiniMode = tooClose;
            OnMiniMode(isMiniMode);
        }
    }
}
