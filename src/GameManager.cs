using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The running game's state (play, pause, over), the revive it was given and whether a power-up may start.
/// </summary>
public class GameManager : MonoBehaviour
{
    private enum GameState { Play, Pause, Over }

    public static GameManager Instance;

    private GameState state = GameState.Play;

    public PanelManager PanelMngr { get; private set; }

    public bool IsReviveRequested { get; private set; }

    public bool IsPowerUpAble { get; set; } = true;

    private void Awake()
    {
        Instance = this;
        PanelMngr = GetComponent<PanelManager>();
    }

    public bool IsPlay()
    {
        return state == GameState.Play;
    }

    public bool IsPause()
    {
        return state == GameState.Pause;
    }

    public void GameOver()
    {
        state = GameState.Over;
    }

    public void Revive(int seconds)
    {
        IsReviveRequested = true;
        state = GameState.Play;
    }

    /// <summary>
    /// Starts a new game by loading the scene again; PlayerPrefs stay.
    /// </summary>
    public void Retry(bool flag)
    {
        SceneManager.LoadScene(0);
    }
}
