// Stand-in for RotationCanvas's Animator and its rotate-the-phone clip: the clip plays from its start each time the
// canvas is shown; at its end its keys hide the canvas and its animation event calls the scene's listeners.
using UnityEngine;
using UnityEngine.Events;

public class RotationClip : MonoBehaviour
{
    public float length = 2f;
    public UnityEvent onEnd;
    private float start, last = -1f;

    void Update()
    {
        // no Update in the last frame: the canvas has just been shown
        if (Time.time - last > Time.deltaTime * 1.5f)
        {
            start = Time.time;
        }
        last = Time.time;
        if (Time.time - start >= length)
        {
            gameObject.SetActive(false);
            onEnd.Invoke();
        }
    }
}
