using UnityEngine;

/// <summary>
/// Leaderboard, rating and sharing, through the platform's own screens.
/// </summary>
public class SocialManager : MonoBehaviour
{
    private const string StoreUrl = "https://play.google.com/store/apps/details?id=com.example.hexmerge";

    public void ShowLeaderboard()
    {
        Social.ShowLeaderboardUI();
    }

    public void Rate()
    {
        Application.OpenURL(StoreUrl);
    }

    /// <summary>
    /// Shares the best score with a link to the store page.
    /// </summary>
    public void Share()
    {
        string text = "最高纪录 " + GetComponent<ScoreManager>().GetBestScore() + " " + StoreUrl;
        Application.OpenURL("https://twitter.com/intent/tweet?text=" + System.Uri.EscapeDataString(text));
    }
}
