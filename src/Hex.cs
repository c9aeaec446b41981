/*
 * Represents one numbered hex tile and animates its visuals. The number selects a prefab from
 * HexGridManager: values 1 to 9 use hexPrefabs[number - 1], and anything above 9 shows the bomb
 * prefab. Each refresh adds a new child that scales in and then destroys the older children. A
 * tile whose number was not set before Start draws a random one, avoiding any number already held
 * by two siblings. The Start* methods run coroutines for merging, snapping to a position or
 * disappearing, and the disappear variants destroy the tile when they finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Hex : MonoBehaviour
{
    public static Vector2 hexScale = new Vector2(0.5f, 0.5f);

    public AudioClip maxHexSound;

    public bool isChecked;
    /// <summary>
    /// -1 marks an unassigned number, and Start then picks one at random.
    /// </summary>
    private int hexNumber = -1;
    private HexGridManager hexGridManager;

    public const int maxHexNumber = 9;

    public Vector3 targetPos;

    public int HexNumber
    {
        get { return hexNumber; }
        set { hexNumber = value; }
    }

    public static bool IsMaxHexNumber(int number)
    {
        return number >= maxHexNumber;
    }

    /// <summary>
    /// Numbers above the maximum of 9 mean the tile is a bomb.
    /// </summary>
    public bool IsHexBomb()
    {
        return hexNumber > maxHexNumber;
    }

    public bool IsMaxHex()
    {
        return hexNumber == maxHexNumber;
    }

    private void Awake()
    {
        hexGridManager = GameObject.Find("HexGridManager").GetComponent<HexGridManager>();
    }

    private void Start()
    {
        if (hexNumber == -1)
        {
            SetHexNumber();
        }
        else
        {
            RefreshHex();
        }
    }

    private int GetRandomAvailableHexNumber()
    {
        // If 9 is still available, there is a one-in-three chance of removing it from the shared
        // list, since Random.Range(0, 3) returns 0, 1 or 2. The removal affects every later tile
        // too.
        for (int i = 0; i < hexGridManager.availableHexNumbers.Count; i++)
        {
            if (hexGridManager.availableHexNumbers[i] == maxHexNumber)
            {
                if (Random.Range(0, 3) == 0)
                {
                    hexGridManager.availableHexNumbers.RemoveAt(i);
                }
                break;
            }
        }

        // Picks uniformly from the numbers that remain, so the list must not be empty.
        return hexGridManager.availableHexNumbers[Random.Range(0, hexGridManager.availableHexNumbers.Count)];
    }

    private void SetHexNumber()
    {
        hexNumber = GetRandomAvailableHexNumber();

        // Redraws while two other siblings already carry the number, so at most three tiles under
        // one parent share it.
        while (IsHexNumberExist(hexNumber))
        {
            hexNumber = GetRandomAvailableHexNumber();
        }

        RefreshHex();
    }

    private void DestroyHex()
    {
        // Stops one short of the last child, so the most recently added visual survives while the
        // older ones are destroyed.
        for (int i = 0; i < transform.childCount - 1; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }

    private void RefreshHex()
    {
        if (IsHexBomb())
        {
            GameObject hex = Instantiate(hexGridManager.hex9Bomb);
            hex.transform.SetParent(transform);
            // Starts at zero scale so Appear can grow it in.
            hex.transform.localScale = Vector3.zero;
            hex.transform.position = Vector3.zero;
            hex.transform.localPosition = Vector3.zero;
            StartCoroutine(Appear(hex.transform));
        }
        else
        {
            GameObject hex = Instantiate(hexGridManager.hexPrefabs[hexNumber - 1]);
            hex.transform.SetParent(transform);
            hex.transform.localScale = Vector3.zero;
            hex.transform.position = Vector3.zero;
            hex.transform.localPosition = Vector3.zero;
            StartCoroutine(Appear(hex.transform));
        }
    }

    private IEnumerator Appear(Transform hex)
    {
        float t = 0;
        Vector3 startScale = hex.localScale;
        // Sorting order 1 draws the growing visual above the old one until the old one is removed.
        hex.GetComponent<SpriteRenderer>().sortingOrder = 1;
        while (t < 1f)
        {

            // At a rate of 6 per second the grow-in finishes in about a sixth of a second.
            t += 6f * Time.deltaTime;
            hex.localScale = Vector3.Lerp(startScale, hexScale, t);
            yield return null;
        }

        DestroyHex();
        hex.GetComponent<SpriteRenderer>().sortingOrder = 0;
    }

    public void IncreaseHexNumber()
    {
        hexNumber++;
        // Reaching exactly 9 plays the special sound. Going past 9 turns the tile into a bomb on
        // refresh.
        if (IsMaxHex())
        {
            GetComponent<AudioSource>().PlayOneShot(maxHexSound);
        }
        else
        {
            GetComponent<AudioSource>().Play();
        }
        RefreshHex();
    }

    private void RefreshHexColor()
    {
        GameObject hex = Instantiate(hexGridManager.hexColorPrefabs[hexNumber - 1]);
        hex.transform.SetParent(transform);
        // The colour visual appears at full scale, with no grow-in.
        hex.transform.localScale = hexScale;
        hex.transform.position = Vector3.zero;
        hex.transform.localPosition = Vector3.zero;
    }

    public void EnableHexColor()
    {
        RefreshHexColor();
        // This runs after the colour child is added, so DestroyHex keeps that colour child and
        // removes the rest.
        DestroyHex();
    }

    private bool IsHexNumberExist(int number)
    {
        int count = 0;
        // Every sibling under the parent must carry a Hex component.
        foreach (Transform child in transform.parent)
        {
            if (child.gameObject != gameObject)
            {
                if (child.GetComponent<Hex>().hexNumber == number)
                {
                    count++;
                }
            }
        }

        if (count >= 2)
            return true;
        return false;
    }

    public void StartMerge(Vector3 targetPos)
    {
        EnableHexColor();
        StartCoroutine(Merge(targetPos));
    }

    private IEnumerator Merge(Vector3 targetPos)
    {
        float t = 0;
        Vector3 startPosition = transform.position;
        while (t < 1f)
        {
            t += 6f * Time.deltaTime;
            transform.position = Vector3.Lerp(startPosition, targetPos, t);
            yield return null;
        }
    }

    public void StartDisappear(Vector3 finalPosition)
    {
        // Clearing here and again inside EnableHexColor leaves only the colour visual while the
        // tile moves.
        DestroyHex();
        EnableHexColor();
        StartCoroutine(Disappear(finalPosition));
    }

    private IEnumerator Disappear(Vector3 finalPosition)
    {
        float t = 0;
        Vector3 startPosition = transform.position;
        while (t < 1f)
        {
            // Disappear moves at 4 per second (about 0.25 s), Merge at 6, ToTargetPos at 20 and
            // Disappear2 at 7. Each ends exactly on its target because Lerp clamps t.
            t += 4f * Time.deltaTime;
            transform.position = Vector3.Lerp(startPosition, finalPosition, t);
            yield return null;
        }
        Destroy(gameObject);
    }

    public void StartToTargetPos(Vector3 targetPos)
    {
        StartCoroutine(ToTargetPos(targetPos));
    }

    private IEnumerator ToTargetPos(Vector3 targetPos)
    {
        float t = 0;
        Vector3 startPosition = transform.position;
        while (t < 1f)
        {
            t += 20f * Time.deltaTime;
            transform.position = Vector3.Lerp(startPosition, targetPos, t);
            yield return null;
        }
    }

    public void StartDisappear2(Vector3 finalPosition)
    {
        StartCoroutine(Disappear2(finalPosition));
    }

    private IEnumerator Disappear2(Vector3 finalPosition)
    {
        float tPos = 0;
        Vector3 startPosition = transform.position;
        while (tPos < 1f)
        {
            tPos += 7f * Time.deltaTime;
            transform.position = Vector3.Lerp(startPosition, finalPosition, tPos);
            yield return null;
        }

        Destroy(gameObject);
    }
}
