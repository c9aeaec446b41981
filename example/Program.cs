/*
 * Drives the game from a console. Main starts the host with a PlayerPrefs file (the first
 * argument, or PlayerPrefs.txt) and Scene.Build, runs one frame and prints the screen. It then
 * hands each typed line to Do until input ends or a line reads quit. Do checks a command's
 * arguments in its case guard, so bad arguments fall through to the error text, which Main prints
 * instead of the screen. Every command but tap and wait ends with one frame, so behaviours react
 * before Screen reads the board, texts, buttons, coins and markers. Host.Quit writes the
 * PlayerPrefs back to the file.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The console host: turns typed commands into taps, clicks and frames, and prints the screen as text after each.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host.Start(args.Length > 0 ? args[0] : "PlayerPrefs.txt", Scene.Build);
        // One frame before the first print, so each active behaviour's Start and first Update have
        // already run.
        Host.Frame();
        Console.WriteLine(Screen());
        // A line of only quit, spaces trimmed, ends the loop without reaching Do.
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
            Console.WriteLine(Do(line) is var said && said != "" ? said : Screen());
        Host.Quit();
    }

    /// <summary>Runs one command; returns what could not be done, or "".</summary>
    public static string Do(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Words that are not numbers become NaN, which fails every whole-number and range test
        // below; for example, "score ten" gives the error text.
        float[] n = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
        // Read before the switch because the hex and bomb guards index it.
        Transform[,] board = Get<HexGridManager>("HexGridManager").hexGrid;
        switch (words.FirstOrDefault())
        {
            case "score" when n.Length == 1 && n[0] % 1 == 0:
                Get<ScoreManager>("Canvas").Score = (int)n[0];
                break;
            // Triples of column, row and number: each cell must be on the board and empty, and -1
            // keeps the prefab's own number. "hex 0 0 3 1 1 3" lays two 3s at (0,0) and (1,1),
            // while "hex 0 0" leaves a short chunk and is refused.
            case "hex" when n.Length > 0 && n.Chunk(3).All(h => h.Length == 3 && OnBoard(h[0], h[1]) && board[(int)h[0], (int)h[1]] == null
                && h[2] is -1 or (>= 1 and <= 10)):
                Lay(board, n);
                break;
            // The cell need not hold a hex; whatever it holds, null when empty, goes to StartBoom.
            case "bomb" when n.Length == 2 && OnBoard(n[0], n[1]):
                Object.Instantiate(Find("Bomb"), Cell(n[0], n[1]), Quaternion.identity).GetComponent<HexBomb>().StartBoom(board[(int)n[0], (int)n[1]]);
                break;
            // Find also sees inactive objects, so this can open panels that Scene built hidden.
            case "show" when words.Length == 2 && Find(words[1]) != null:
                Find(words[1]).SetActive(true);
                break;
            // Only a button a player could press: active in the hierarchy and interactable. A name
            // whose first object has no Button is refused.
            case "click" when words.Length == 2 && Get<Button>(words[1]) is Button button && button.gameObject.activeInHierarchy && button.interactable:
                button.onClick.Invoke();
                break;
            // Tap and wait run their own frames, so they return before the extra frame at the end.
            case "tap" when n.Length == 2:
                Host.Tap(new Vector2(n[0], n[1]));
                return "";
            case "wait" when n.Length == 1 && n[0] >= 0:
                Host.Wait(n[0]);
                return "";
            case "offline":
            case "online":
                Host.Network(words[0] == "online");
                break;
            default:
                return $"can't do '{line.Trim()}' (see README.md)";
        }
        Host.Frame();
        return "";
    }

    /// <summary>Lays hexes as one piece, each with a connector, as the game's piece code does, and refreshes the hammer.</summary>
    private static void Lay(Transform[,] board, float[] n)
    {
        // A parent for the hexes laid together; SetParent keeps each hex at its cell position.
        Transform piece = new GameObject("Piece").transform;
        foreach (float[] h in n.Chunk(3))
        {
            // Cell(1, 1) is (0.433, 0.25), which is 0.5 from cell (0, 0).
            GameObject hex = Object.Instantiate(Find("Hex"), Cell(h[0], h[1]), Quaternion.identity);
            hex.transform.SetParent(piece);
            if (h[2] != -1)
                hex.GetComponent<Hex>().HexNumber = (int)h[2];
            board[(int)h[0], (int)h[1]] = hex.transform;
            // Connectors only when more than one hex is laid, keyed by the hex's instance id,
            // which RemoveConnection later takes.
            if (n.Length > 3)
                Get<ConnectionManager>("ConnectionManager").connections[hex.GetInstanceID()] = Object.Instantiate(Find("Connector"));
        }
        Get<HammerController>("Hammer").Refresh();
    }

    /// <summary>Any object by name, active or not; the first made when several share it.</summary>
    public static GameObject Find(string name) => Host.Objects.FirstOrDefault(o => o.name == name);

    /// <summary>
    /// Null when no object has the name, or when the first object with it lacks a T, even if a
    /// later one has it.
    /// </summary>
    public static T Get<T>(string name) => Find(name) is GameObject found ? found.GetComponent<T>() : default;

    /// <summary>Where cell (c, r) stands: neighbouring cells are 0.5 apart.</summary>
    private static Vector2 Cell(float c, float r) => new Vector2(c * 0.433f, r * 0.25f);

    /// <summary>
    /// Whole numbers, column 0 to 6, row 0 to 15, and column plus row even because rows are
    /// doubled: (1, 1) and (0, 2) are cells, (0, 1) is not.
    /// </summary>
    private static bool OnBoard(float c, float r) => c % 1 == 0 && r % 1 == 0 && c >= 0 && c < 7 && r >= 0 && r < 16 && (c + r) % 2 == 0;

    public static string Screen()
    {
        Transform[,] board = Get<HexGridManager>("HexGridManager").hexGrid;
        // The board is listed column by column, each hex as c,r=number (for example 0,0=3 1,1=3);
        // markers show their sprite alpha to two decimals.
        return "texts:   " + Shown<Text>(" | ", t => t.gameObject.name + ": " + t.text)
            + "\nbuttons: " + Shown<Button>(" ", b => b.gameObject.name + (b.interactable ? "" : "(locked)"))
            + "\ncoins:   " + Get<CoinManager>("Canvas").Coin
            + "\nboard:   " + string.Join(" ", from c in Enumerable.Range(0, 7) from r in Enumerable.Range(0, 16) where board[c, r] != null
                                             select $"{c},{r}={board[c, r].GetComponent<Hex>().HexNumber}")
            + "\nmarkers: " + Shown<HammerXController>(" ", x => x.GetComponent<SpriteRenderer>().color.a.ToString("0.00", CultureInfo.InvariantCulture));
    }

    // Each T on an active object, as text.
    private static string Shown<T>(string separator, Func<T, string> text) where T : Component =>
        string.Join(separator, Host.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null).Select(text));
}
