/*
 * Implements the hammer power-up, which removes one chosen hex from the grid for a price that
 * doubles after each use. ClickHammer checks that no other power-up or spawn is active and that
 * coins cover the price, then Click marks every occupied cell and arms targeting. Update reads the
 * next tap: a tap near a hex starts the hit animation and MoveTargetPosition, which deletes that
 * hex after half a second, while a missed tap disarms through Unclick. Refresh keeps the price
 * label, the coin-or-video price icon and the button state in step with coins and grid contents,
 * and the price is kept in PlayerPrefs between sessions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HammerController : MonoBehaviour
{
    private const string PrefsHammerPrice = "HammerPrice";
    private const int DefaultPrice = 20;
    
    public Animator hammerHitAnin;
    public RectTransform hammerPositionAnim;
    public GameObject circleRotating;
    public Text priceText;
    public GameObject coinPrice;
    public GameObject rvPrice;
    public CoinManager coinManager;

    private int price = DefaultPrice;

    private Button hammerButton;
    private HexGridManager hexGridManager;
    private PanelManager panelManager;
    private ConnectionManager connectionManager;

    private Vector2 defaultPosition;
    /// <summary>
    /// True while targeting is armed. Click sets it, and a hit, Unclick or MoveTargetPosition
    /// clears it.
    /// </summary>
    private bool clicked;

    public static bool HammerForRV = true; //Active/Deactive Hammer RV

    private int hammerBalance;
    private bool usedWithRV;

    /// <summary>
    /// Holds the marker objects spawned over each occupied cell while targeting. ClearX destroys
    /// them and empties the list.
    /// </summary>
    private List<GameObject> xList = new List<GameObject>();

    private void Awake()
    {
        hammerButton = GetComponent<Button>();
        panelManager = GameObject.Find("Canvas").GetComponent<PanelManager>();
        hexGridManager = GameObject.Find("HexGridManager").GetComponent<HexGridManager>();
        connectionManager = GameObject.Find("ConnectionManager").GetComponent<ConnectionManager>();

        RestoreHammerPrice();
    }

    /// <summary>
    /// Reads the saved price and then writes the default back, so a price above 20 survives to the
    /// next launch only if OnApplicationQuit stores it again.
    /// </summary>
    private void RestoreHammerPrice()
    {
        price = PlayerPrefs.GetInt(PrefsHammerPrice, DefaultPrice);
        PlayerPrefs.SetInt(PrefsHammerPrice, DefaultPrice);
    }

    private void Start()
    {
        defaultPosition = hammerPositionAnim.anchoredPosition;
        clicked = false;
        Refresh();
    }

    public void Refresh()
    {
        priceText.text = price.ToString();

        // The video price icon replaces the coin icon when coins fall short and video purchase is
        // enabled.
        if (coinManager.Coin < price && HammerForRV)
        {
            coinPrice.SetActive(false);
            rvPrice.SetActive(true);
        }
        else
        {
            coinPrice.SetActive(true);
            rvPrice.SetActive(false);
        }
        
        if (gameObject.activeInHierarchy)
        {
            // The button stays disabled on an empty grid or before the second tip is done, and its
            // child image is tinted with the button's disabled colour.
            if (!hexGridManager.IsHexGridEmpty() && TipController.IsTip2Completed())
            {
                hammerButton.interactable = true;
                transform.GetChild(0).GetComponent<Image>().color = Color.white;
            }
            else
            {
                hammerButton.interactable = false;
                transform.GetChild(0).GetComponent<Image>().color =
                    hammerButton.colors.disabledColor;
            }
        }

    }

    private void Update()
    {
        // Only presses made while targeting is armed are handled, so ordinary taps pass through.
        if (Input.GetMouseButtonDown(0) && clicked)
        {
            bool hit = false;

            Vector2 target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Scans the full 7 by 16 grid for an occupied cell whose centre lies within 0.27 world
            // units of the tapped point.
            for (int c = 0; c < 7; c++)
            {
                for (int r = 0; r < 16; r++)
                {
                    if (hexGridManager.hexGrid[c, r] != null)
                    {
                        if (Vector2.Distance(hexGridManager.hexGrid[c, r].position, target) < 0.27f)
                        {

                            // Coins are deducted only when they cover the price.
                            if (coinManager.Coin >= price)
                            {
                                coinManager.Coin -= price;
                            }
                            
                            hammerHitAnin.SetTrigger("Hit");
                            clicked = false;
                            ClearX();
                            // Places the hammer graphic at an offset of (0.5, 0.4) from the hex,
                            // converted to screen space so it lines up with the UI.
                            hammerPositionAnim
                                .position = (Vector2)Camera.main.WorldToScreenPoint(new Vector2(
                                    hexGridManager.hexGrid[c, r].position.x + 0.5f, hexGridManager.hexGrid[c, r].position.y + 0.4f));
                            StartCoroutine(MoveTargetPosition(c, r));
                            hit = true;
                            GameManager.Instance.IsPowerUpAble = true;

                            usedWithRV = false;
                            // Each hit doubles the price: 20, then 40, then 80.
                            price *= 2;
                            Refresh();
                        }
                    }
                }
            }

            // A miss is handled 0.1 s later through Invoke rather than at once.
            if (!hit)
            {
                Invoke("Unclick", 0.1f);
            }
        }
    }

    private void Click()
    {
        // Blocks other power-ups, and ClickHammer itself, while a target is being chosen.
        GameManager.Instance.IsPowerUpAble = false;

        for (int c = 0; c < 7; c++)
        {
            for (int r = 0; r < 16; r++)
            {

                if (hexGridManager.hexGrid[c, r] != null)
                {
                    xList.Add(
                        Instantiate(circleRotating, hexGridManager.hexGrid[c, r].position, circleRotating.transform.rotation));
                }
            }
        }


        clicked = true;
        GetComponent<Animator>().SetTrigger("HammerEnable");
    }

    private void ClearX()
    {
        for (int i = 0; i < xList.Count; i++)
        {
            Destroy(xList[i]);
        }
        xList.Clear();
    }

    private void Unclick()
    {
        GameManager.Instance.IsPowerUpAble = true;
        clicked = false;
        ClearX();
        GetComponent<Animator>().SetTrigger("HammerNormal");
    }

    private IEnumerator MoveTargetPosition(int c, int r)
    {
        // The half-second delay lets the hit animation reach the hex before it is removed.
        yield return new WaitForSeconds(0.5f);
        GetComponent<AudioSource>().Play();
        // The connection is removed using the hex object's instance ID before the grid slot is
        // cleared, because the slot is the only reference to the hex here.
        connectionManager.RemoveConnection(hexGridManager.hexGrid[c, r].gameObject.GetInstanceID());
        hexGridManager.hexGrid[c, r].GetComponent<Hex>().StartDisappear(hexGridManager.hexGrid[c, r].position);
        // The slot is cleared before DeleteHexs starts, so the grid no longer includes this hex.
        hexGridManager.hexGrid[c, r] = null;
        StartCoroutine(hexGridManager.DeleteHexs());
        clicked = false;
        ClearX();
        yield return new WaitForSeconds(0.5f);
        GetComponent<Animator>().SetTrigger("HammerNormal");
        hammerPositionAnim.anchoredPosition = defaultPosition;
    }

    private void StoreHammerPrice()
    {
        PlayerPrefs.SetInt(PrefsHammerPrice, price);
    }

    private void OnApplicationQuit()
    {
        // The price is saved only when quitting during play or pause. Otherwise the reset to the
        // default made in RestoreHammerPrice stands.
        if (GameManager.Instance.IsPlay() || GameManager.Instance.IsPause())
        {
            StoreHammerPrice();
        }
    }

    public void ClickHammer()
    {

        // Ignored while already targeting, while another power-up is in use, or while the grid is
        // spawning.
        if (!clicked && GameManager.Instance.IsPowerUpAble && !hexGridManager.Spawnable)
        {
            if (coinManager.Coin >= price)
            {
                Click();
            }
            else
            {
                if (HammerForRV)
                {
                    if (InternetChecker.Status())
                    {
                        _ = PublishingService.Instance;
                    }
                    else
                    {
                        GameManager.Instance.PanelMngr.ShowWarningPanel(WarningTypes.NoInternet);
                    }
                }
                else //If Hammer RV didn't load but hammer balance exists for some reason
                {
                    // With video purchase disabled, a positive hammer balance buys one use and is
                    // consumed in full.
                    if (hammerBalance > 0)
                    {
                        hammerBalance = 0;
                        Click();
                    }
                }
            }
        }
    }
}
