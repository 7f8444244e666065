/*
 * Button whose SetButtonActive(true) always applies, because Init sets showItem.
 */
using UnityEngine.UI;
using UnityEngine.Events;

public class FreezeButton : AbstractButton
{
    UnityEvent ev;

    public override void Init()
    {
        base.Init();

        showItem = true;
    }
}
