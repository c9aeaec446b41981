using UnityEngine;

/// <summary>
/// The player's coins, kept in PlayerPrefs so that they outlive a new game and a relaunch.
/// </summary>
public class CoinManager : MonoBehaviour
{
    private const string PrefsCoin = "Coin";

    public int Coin
    {
        get { return PlayerPrefs.GetInt(PrefsCoin, 0); }
        set { PlayerPrefs.SetInt(PrefsCoin, value); }
    }
}
