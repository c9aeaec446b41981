using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the warning panel; its close button hides it again.
/// </summary>
public class PanelManager : MonoBehaviour
{
    public GameObject warningPanel;
    public Text warningText;

    public void ShowWarningPanel(WarningTypes type)
    {
        switch (type)
        {
            case WarningTypes.NoInternet:
                warningText.text = "无网络连接";
                break;
        }
        warningPanel.SetActive(true);
    }
}
