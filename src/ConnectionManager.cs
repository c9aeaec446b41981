using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The connector objects between hexes laid together, by hex instance id; filled by the code that lays pieces.
/// </summary>
public class ConnectionManager : MonoBehaviour
{
    public Dictionary<int, GameObject> connections = new Dictionary<int, GameObject>();

    /// <summary>
    /// Destroys the hex's connector and forgets it; a hex without one is no error.
    /// </summary>
    public void RemoveConnection(int hexId)
    {
        if (connections.Remove(hexId, out GameObject connection))
        {
            Destroy(connection);
        }
    }
}
