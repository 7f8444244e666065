/*
 * Fades a UI Graphic's alpha in or out with coroutines and then runs an optional callback. Fading
 * in starts at alpha 0 and adds one alpha unit per second, so it takes about one second. Fading
 * out starts at alpha 1, waits fadeTimer seconds, drops alpha at the same rate, then deactivates
 * the object.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GraphicFadeFX : MonoBehaviour
{
    [SerializeField] private Graphic item;

    [SerializeField] private float fadeTimer;

    private bool isRunning;

    public bool IsRunning
    {
        get { return isRunning; }
    }

    /// <summary>
    /// Only restores full alpha; running fades are not stopped by this.
    /// </summary>
    public void ResetCoroutine()
    {
        Color effectColor = item.color;
        effectColor.a = 1.0f;
        item.color = effectColor;
    }

    private void Awake()
    {
        if (item == null)
        {
            item = GetComponent<Graphic>();
        }
    }

    public void UIFadeFX(bool value, Action action = null)
    {
        Color fadeColor = item.color;
        fadeColor.a = value ? 0.0f : 1.0f;
        item.color = fadeColor;
        // Appending a no-op makes the delegate non-null, so the coroutines can call it without a
        // check.
        action += () => { return; };
        if (value)
        {
            StartCoroutine(FadeIn(action));
        }
        else
        {
            StartCoroutine(FadeOut(action));
        }
    }

    private IEnumerator FadeIn(Action action)
    {
        Color colorEffect = item.color;
        while (colorEffect.a < 1.0f)
        {

            colorEffect.a += Time.deltaTime;
            item.color = colorEffect;
            yield return null;
        }
        action();
    }

    private IEnumerator FadeOut(Action action)
    {
        Color colorEffect = item.color;
        float timer = fadeTimer;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            yield return null;
        }
        // Re-reads the colour each frame, so alpha changes made elsewhere during the fade are
        // kept.
        while (colorEffect.a > 0.0f)
        {
            colorEffect = item.color;
            colorEffect.a -= Time.deltaTime;
            item.color = colorEffect;
            yield return null;
        }
        Helper.SetActiveWithCheck(gameObject, false);
        action();
    }
}
