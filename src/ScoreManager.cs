using System;
using UnityEngine;

/// <summary>
/// The running game's score, the best and last scores, and the best score of the last 24 hours.
/// </summary>
public class ScoreManager : MonoBehaviour
{
    private const string PrefsBestScore = "BestScore";
    private const string PrefsLastScore = "LastScore";
    private const string PrefsBestScore24 = "BestScore24";
    private const string PrefsBestScore24Time = "BestScore24Time";

    public int Score { get; set; }

    public int GetBestScore()
    {
        return PlayerPrefs.GetInt(PrefsBestScore, 0);
    }

    public void StoreBestAndLastScore()
    {
        PlayerPrefs.SetInt(PrefsBestScore, Score);
        PlayerPrefs.SetInt(PrefsLastScore, Score);
    }

    /// <summary>
    /// 0 once 24 hours have passed since the best score was stored; the time is kept in UTC ticks.
    /// </summary>
    public int GetBestScore24()
    {
        long.TryParse(PlayerPrefs.GetString(PrefsBestScore24Time, "0"), out long ticks);
        if (DateTime.UtcNow.Ticks - ticks >= TimeSpan.TicksPerDay)
            return 0;
        return PlayerPrefs.GetInt(PrefsBestScore24, 0);
    }

    public void StoreBestScore24()
    {
        if (Score > GetBestScore24())
        {
            PlayerPrefs.SetInt(PrefsBestScore24, Score);
            PlayerPrefs.SetString(PrefsBestScore24Time, DateTime.UtcNow.Ticks.ToString());
        }
    }
}
