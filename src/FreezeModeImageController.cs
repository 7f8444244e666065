/*
 * Closes the freeze-mode image by deactivating its own object.
 */
using UnityEngine;
using UnityEngine.UI;

using MiniJSON;

public class FreezeModeImageController : MonoBehaviour
{
    public void HandleCloseFreezeModeImage()
    {
        gameObject.SetActive(false);
    }
}
