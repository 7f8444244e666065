/*
 * Shows a message by writing it into a Text and activating both objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class IssueMessage : MonoBehaviour
{

    [SerializeField]
    private Text text;

    public void SetIssueMessage(string message)
    {
        text.text = message;
        gameObject.SetActive(true);
        Helper.SetActiveWithCheck(text.gameObject, true);
    }
}
