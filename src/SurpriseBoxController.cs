using UnityEngine;

/// <summary>
/// The surprise box on the game-over panel; nothing here calls it.
/// </summary>
public class SurpriseBoxController : MonoBehaviour
{
}
