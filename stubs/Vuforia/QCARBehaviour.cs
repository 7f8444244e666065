// Stand-in for Vuforia's QCARBehaviour and QCARCameraController, the AR camera's components: device events act only while one is enabled.
using UnityEngine;

namespace Vuforia
{
    public class QCARBehaviour : MonoBehaviour
    {
    }

    public class QCARCameraController : MonoBehaviour
    {
    }
}
