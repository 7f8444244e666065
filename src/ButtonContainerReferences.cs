/*
 * Caches child objects of a button container by fixed hierarchy paths and removes the container
 * button's click listeners when the object is destroyed. Init must run first; until then the
 * properties return null.
 */
using UnityEngine;

public class ButtonContainerReferences : MonoBehaviour
{ 
    GameObject buttonObject;
    GameObject maskObject;
    GameObject textObject;

    UnityEngine.UI.Button button;

    public GameObject ButtonObject
    {
        get
        {
            return buttonObject;
        }
    }

    public GameObject MaskObject
    {
        get
        {
            return maskObject;
        }
    }

    public GameObject TextObject
    {
        get
        {
            return textObject;
        }
        
    }

    public void Init()
    {
        // If a path is missing, Find returns null and reading gameObject from it throws.
        buttonObject = transform.Find("MaskObject/Button").gameObject;
        maskObject = transform.Find("MaskObject").gameObject;
        textObject = transform.Find("Text").gameObject;

        button = gameObject.GetComponent<UnityEngine.UI.Button>();
    }

    void OnDestroy()
    {
        if (button != null)
        {
            button.onClick.RemoveAllListeners();
        }
    }
}
