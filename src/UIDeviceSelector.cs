using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes the button positions useful for each device type
/// </summary>
public class UIDeviceSelector : MonoBehaviour
{
    public float transparency = 0.3f;

    public GameObject topGradient;

    public RectTransform backBtn;
    public RectTransform horLayout;
    public GameObject leftBtn;
    public GameObject centralBtn;
    public Graphic[] uiForTransparency;
    public CanvasScaler canvasScaler;
    public RectTransform bottomBannerRT;

    public RectTransform corners;
    public RectTransform logoProductname;
    public RectTransform swatchObject;

    public void Init()
    {
        SetUI();
        Destroy(this);
    }

    private void SetUI()
    {
        bool PAD = true;
        bool isPad = PAD == Helper.IsPad;

        isPad = true; // We want Phone version the same as Pad.

        if (!isPad)
            return;


        //Move LeftButton
        leftBtn.transform.SetParent(horLayout, false);
        leftBtn.transform.SetAsFirstSibling();
        Transform child = leftBtn.transform.GetChild(0);

        //The returning "as" has to be RectTransform type otherwise we can't set anchors
        var childRect = child as RectTransform;
        childRect.localPosition = Vector2.zero;
        childRect.sizeDelta = new Vector2(112, 66);
        childRect.anchorMax = childRect.anchorMin = new Vector2(0.5f, 0.5f);

        //Change position of back button
        SetBackBtnForPad();
        //Make pad looks different from phone
        SetBottomUIForPad();

        //Destroy unused objects in pad case
        GameObject.Destroy(topGradient);

        SetItemAnchors(logoProductname, new Vector2(logoProductname.anchorMin.x, 0.875f), Vector2.one);
        SetItemAnchors(swatchObject, new Vector2(0, 0.07f), new Vector2(1, 0.875f));
        SetItemAnchors(corners, new Vector2(0, 0.07f), Vector2.one);


    }

    /// <summary>
    /// Sets the min and max anchors of the given RectTransform
    /// </summary>
    private void SetItemAnchors(RectTransform rt, Vector2 min, Vector3 max )
    {
        rt.anchorMin = min;
        rt.anchorMax = max;
    }

    private void SetBackBtnForPad()
    {
        backBtn.transform.SetParent(centralBtn.transform, false);
        backBtn.transform.SetAsFirstSibling();

        Image icon = backBtn.GetComponentsInChildren<Image>(true)[1];

        icon.color = Color.white;

        SetItemAnchors(backBtn, Vector2.zero, new Vector2(0.2f, 1));
    }

    private void SetBottomUIForPad()
    {
        bottomBannerRT.anchorMax = new Vector2(bottomBannerRT.anchorMax.x, 0.07f);


        foreach (Graphic g in uiForTransparency)
        {
            Color c = g.color;
            c.a = transparency;
            g.color = c;

        }
    }



}
