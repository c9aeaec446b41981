using UnityEngine;

/// <summary>
/// The tip-2 panel: closing it marks the tip done, which unlocks the hammer.
/// </summary>
public class TipController : MonoBehaviour
{
    private const string PrefsTip2Completed = "Tip2Completed";

    public static bool IsTip2Completed()
    {
        return PlayerPrefs.GetInt(PrefsTip2Completed, 0) == 1;
    }

    public void OnClickTip2Button()
    {
        PlayerPrefs.SetInt(PrefsTip2Completed, 1);
        gameObject.SetActive(false);
    }
}
