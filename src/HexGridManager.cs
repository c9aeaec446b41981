using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The board: 7 by 16 cells with doubled rows, so the neighbours of (c, r) are (c, r±2) and (c±1, r±1), what new
/// hexes take, and the merge pass after hexes leave the board.
/// </summary>
public class HexGridManager : MonoBehaviour
{
    private static readonly (int c, int r)[] neighbours = { (0, -2), (0, 2), (-1, -1), (-1, 1), (1, -1), (1, 1) };

    public Transform[,] hexGrid = new Transform[7, 16];
    public List<int> availableHexNumbers;
    public GameObject[] hexPrefabs;
    public GameObject[] hexColorPrefabs;
    public GameObject hex9Bomb;

    /// <summary>
    /// True only while new hexes spawn.
    /// </summary>
    public bool Spawnable { get; private set; }

    public bool IsHexGridEmpty()
    {
        return hexGrid.Cast<Transform>().All(hex => hex == null);
    }

    /// <summary>
    /// Each group of three or more joined hexes with one number below the maximum merges into its first hex, which
    /// takes the next number, until no such group is left.
    /// </summary>
    public IEnumerator DeleteHexs()
    {
        ConnectionManager connectionManager = GameObject.Find("ConnectionManager").GetComponent<ConnectionManager>();
        List<(int c, int r)> group;
        while ((group = FindMergeGroup()) != null)
        {
            Transform target = hexGrid[group[0].c, group[0].r];
            List<GameObject> merging = new List<GameObject>();
            for (int i = 1; i < group.Count; i++)
            {
                Transform hex = hexGrid[group[i].c, group[i].r];
                connectionManager.RemoveConnection(hex.gameObject.GetInstanceID());
                hex.GetComponent<Hex>().StartMerge(target.position);
                hexGrid[group[i].c, group[i].r] = null;
                merging.Add(hex.gameObject);
            }

            // Merge moves a hex in 1/6 s.
            yield return new WaitForSeconds(0.2f);
            merging.ForEach(Destroy);
            target.GetComponent<Hex>().IncreaseHexNumber();
            // The raised hex grows in over 1/6 s before it may merge again.
            yield return new WaitForSeconds(0.2f);
        }
    }

    private List<(int c, int r)> FindMergeGroup()
    {
        foreach (Transform hex in hexGrid)
        {
            if (hex != null)
                hex.GetComponent<Hex>().isChecked = false;
        }

        for (int c = 0; c < 7; c++)
        {
            for (int r = 0; r < 16; r++)
            {
                if (hexGrid[c, r] != null)
                {
                    int number = hexGrid[c, r].GetComponent<Hex>().HexNumber;
                    List<(int c, int r)> group = new List<(int c, int r)>();
                    AddToGroup(c, r, number, group);
                    if (group.Count >= 3 && !Hex.IsMaxHexNumber(number))
                        return group;
                }
            }
        }
        return null;
    }

    private void AddToGroup(int c, int r, int number, List<(int c, int r)> group)
    {
        if (c < 0 || c >= 7 || r < 0 || r >= 16 || hexGrid[c, r] == null)
            return;
        Hex hex = hexGrid[c, r].GetComponent<Hex>();
        if (hex.isChecked || hex.HexNumber != number)
            return;

        hex.isChecked = true;
        group.Add((c, r));
        foreach ((int dc, int dr) in neighbours)
            AddToGroup(c + dc, r + dr, number, group);
    }
}
