/*
 * Shows the product as "brand - name" in the Text component on this object, which Initialize
 * deactivates through a helper until HandleOnProductDataReady turns it back on and writes the
 * label.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

[DisallowMultipleComponent]
public class TitleText : MonoBehaviour
{
    [SerializeField]
    private Text productName;

    public void Initialize(DownloadController newDownloadManager, IGUIControl newGuiControl)
    {
		productName = GetComponent<Text>();

		Helper.SetActiveWithCheck(gameObject, false, null);
    }

	public void HandleOnProductDataReady(Info info)
	{
		Helper.SetActiveWithCheck(gameObject, true, null);

		StringBuilder sb = new StringBuilder();
		// Brand "X" and name "Y" give "X - Y".
		sb.Append(info.brand);
		sb.Append(" - ");
		sb.Append(info.name);
		productName.text = sb.ToString();
	}
}
