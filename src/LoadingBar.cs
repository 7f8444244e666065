/*
 * Drives a progress bar by stretching a RectTransform's right anchor from zero toward its full
 * width. Product data counts the expected download steps and restarts a per-frame animation that
 * glides toward a target fraction. Each download step moves that target forward, and model-ready
 * stops the animation and snaps the bar to full.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingBar : MonoBehaviour
{

    [SerializeField] private RectTransform loaderRT;

    private DownloadController dlCtrl;

    private int amount;

    private int index;

    IEnumerator coroutine;

    private Vector2 target = new Vector2(0, 1.0f);
    private Vector2 fullAnchorValue;

    public void Initialize(AppController controller)
    {
        fullAnchorValue = loaderRT.anchorMax;

        dlCtrl = controller.GetComponent<DownloadController>();
        if (dlCtrl != null)
        {
            dlCtrl.OnDownloadStep += HandleOnDownloadStep;
            dlCtrl.OnModelReady += HandleOnModelReady;
        }

        coroutine = LoaderMovementCoroutine();
    }

    private void OnDestroy()
    {
        if (dlCtrl != null)
        {
            dlCtrl.OnDownloadStep -= HandleOnDownloadStep;
            dlCtrl.OnModelReady -= HandleOnModelReady;
            dlCtrl = null;
        }
    }

    private void HandleOnDownloadStep()
    {
        loaderRT.anchorMax = target;

        // Post-increment makes the first step aim at 0, the second at 1/amount, and so on; with
        // amount 5, the third step aims at 0.4. The bar first jumps to the previous target, so it
        // never trails by more than one step.
        target = new Vector2((float)index++ / (float)amount, fullAnchorValue.y);
    }

    void HandleOnModelReady(object sender, ModelReadyEventArg mrea)
    {
        StopCoroutine(coroutine);
        loaderRT.anchorMax = fullAnchorValue;
    }

    public void HandleOnProductDataReady(Ar arObject)
    {
        loaderRT.anchorMax = new Vector2(0.0f, 0.0f);
        target = new Vector2(0, 1.0f);
        amount = 0;
        index = 0;
        // Calculating amount of downloads steps
        Model[] currentArModelLocal = arObject.models;
        int lengthLocal = currentArModelLocal.Length;
        // Each model adds two steps except the last, plus one per material beyond its first; two
        // models with 3 and 1 materials give 3 + 2 + 0 = 5.
        amount += lengthLocal * 2 - 1; // last model doesnt need texture step

        for (int i = 0; i < lengthLocal; i++)
        {
            int lengthMatLocal = currentArModelLocal[i].productMaterials.Length - 1;
            amount += lengthMatLocal;
        }
        // The enumerator exists only after Initialize, so the animation restarts only once the bar
        // has been initialized.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = LoaderMovementCoroutine();
            StartCoroutine(coroutine);
        }
    }

    IEnumerator LoaderMovementCoroutine()
    {
        loaderRT.anchorMax = new Vector2(0.0f, fullAnchorValue.y);
        while (loaderRT.anchorMax != fullAnchorValue)
        {
            // Moves at most 0.01 anchor units per frame; the loop ends only when the bar equals
            // the full anchor or the coroutine is stopped.
            loaderRT.anchorMax = Vector2.MoveTowards(loaderRT.anchorMax, target, 0.01f);
            yield return null;
        }
    }

    public void HandleOnQuit()
    {
        loaderRT.anchorMax = new Vector2(0, fullAnchorValue.y);
        amount = 0;
        index = 0;
    }
}
