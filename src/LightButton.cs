/*
 * Tracks an on/off light toggle for a button that appears only for products in "two_state" mode.
 */
using UnityEngine;
using UnityEngine.UI;
public class LightButton : AbstractButton
{
    private bool isLightOn = false;

    public override void Init()
    {
        base.Init();
    }

    public void HandleOnModelReady()
    {
        Helper.SetActiveWithCheck(gameObject, true);
    }

    public override void HandleOnProductReady(Ar obj)
    {
        base.HandleOnProductReady(obj);
        // Only the "two_state" mode shows the button; any other mode hides it.
        showItem = obj.mode == "two_state" ? true : false;
    }

    public void HandleOnQuit()
    {
        isLightOn = false;
        showItem = false;
        Helper.SetActiveWithCheck(gameObject, false);
    }

    public bool IsLightOn
    {
        get { return isLightOn; }
    }


    public void PressLightButton()
    {
        // Presses are ignored while the button is inactive, so the toggle keeps its state.
        if (!gameObject.activeSelf)
            return;
        isLightOn = !isLightOn;
    }
}
