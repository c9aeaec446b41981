/*
 * Drives the game-over panel: when enabled it resets the buttons, counts the score up on screen,
 * updates and stores the best score, and then either offers a revive with a countdown or goes
 * straight to the final game-over state. The countdown is started by name in ShowRevive because
 * OnClickTapToContinueButton stops it by name, and the string forms must match for the stop to
 * work. Button handlers forward to GameManager and SocialManager. The managers are fetched from
 * this object or its parents in Awake, so the panel must sit beneath them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOverManager : MonoBehaviour
{
    /// <summary>
    /// Drives the countdown. It is used as an index into numbers and counts 5 down to 1, so slot 0
    /// of the six-element array is never shown.
    /// </summary>
    private int reviveSecondsLeft = 5;

    [SerializeField]
    private GameObject[] numbers = new GameObject[6];
    public GameObject tapToContinueButton;
    public GameObject reviveText;
    public GameObject reviveButton;
    public GameObject retryButton;

    public Text bestScoreText;
    public Text scoreText;

    public CoinManager coinManager;
    public SurpriseBoxController surpriseBoxController;

    private PanelManager panelManager;
    private ScoreManager scoreManager;
    private SocialManager socialManager;

    [SerializeField] 
    private GameObject buttonBottom;

    private void Awake()
    {
        panelManager = GetComponentInParent<PanelManager>();
        scoreManager = GetComponentInParent<ScoreManager>();
        socialManager = GetComponentInParent<SocialManager>();
    }

    private void OnEnable()
    {
        tapToContinueButton.SetActive(true);
        reviveText.SetActive(false);
        reviveButton.SetActive(false);
        retryButton.SetActive(false);

        StartCoroutine(CountUpScore());

        // The new best is stored before the label is written, so the label shows the current
        // score.
        if (scoreManager.Score > scoreManager.GetBestScore()) //Best score
        {
            scoreManager.StoreBestAndLastScore();
            bestScoreText.text = "最高纪录 " + scoreManager.Score.ToString();
        }
        else
        {
            bestScoreText.text = "最高纪录  " + scoreManager.GetBestScore().ToString();
        }

        // Revive is offered once per run, and only when this score reaches 35% of the value from
        // GetBestScore24. The float cast keeps the fraction: 35 / 100 gives 0.35 and qualifies,
        // where integer division would give 0.
        if (!GameManager.Instance.IsReviveRequested &&
            (float)scoreManager.Score / scoreManager.GetBestScore24() >= 0.35f)
        {
            ShowRevive();
        }
        else
        {
            OnClickTapToContinueButton();
        }
        // This is stored after the check, so the ratio above compares against the previously
        // stored value.
        scoreManager.StoreBestScore24();
    }

    void ShowRevive()
    {
        tapToContinueButton.SetActive(true);
        reviveText.SetActive(true);
        reviveButton.SetActive(true);
        retryButton.SetActive(false);
        StartCoroutine("CountRevive");
    }

    public void OnReviveCountdownAnimationFinished()
    {
        GameManager.Instance.GameOver();
    }

    public void OnClickTapToContinueButton()
    {
        StopCoroutine("CountRevive");
        tapToContinueButton.SetActive(false);
        reviveText.SetActive(false);
        reviveButton.SetActive(false);
        retryButton.SetActive(true);

        GameManager.Instance.GameOver();
    }

    public void OnClickRetryButton()
    {
        GameManager.Instance.Retry(false);
    }

    private IEnumerator CountRevive()
    {
        // Each second hides every digit and shows the one for the seconds left: 5, 4, 3, 2, 1.
        // Real-time waits keep counting even when Time.timeScale is 0.
        while (reviveSecondsLeft > 0)
        {
            foreach (GameObject c in numbers)
                c.SetActive(false);
            numbers[reviveSecondsLeft].SetActive(true);
            yield return new WaitForSecondsRealtime(1f);
            reviveSecondsLeft--;
        }

        if (reviveSecondsLeft <= 0)
        {
            OnClickTapToContinueButton();
        }
    }

    public void OnClickReviveButton()
    {
        if (InternetChecker.Status())
        {
            // Passes the remaining seconds to GameManager. Deactivating the panel also stops its
            // running coroutines, including the countdown.
            GameManager.Instance.Revive(reviveSecondsLeft);
            gameObject.SetActive(false);
        }
        else
        {
            GameManager.Instance.PanelMngr.ShowWarningPanel(WarningTypes.NoInternet);
        }
    }

    public void OnClickRemoveAds()
    {
    }

    public void OnClickLeaderboardButton()
    {
        socialManager.ShowLeaderboard();
    }

    public void OnClickShareButton()
    {
        socialManager.Share();
    }

    public void OnClickRateButton() // Rate Button
    {
        socialManager.Rate();
    }

    private IEnumerator CountUpScore()
    {
        float t = 0;
        // At a rate of 2 per second the counter fills in about half a second. For a score of 80 at
        // t = 0.5 it shows 40, and Lerp clamps t so the last frame shows the exact score.
        while (t < 1f)
        {
            t += 2f * Time.deltaTime;
            scoreText.text = Mathf.RoundToInt(Mathf.Lerp(0, scoreManager.Score, t)).ToString();
            yield return null;
        }
    }
}
