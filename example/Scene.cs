/*
 * Builds the scene's objects in code. A Canvas carries the game, panel, score, social and coin
 * managers, alongside the game-over, warning and tip panels, the hammer, the grid manager with its
 * prefabs, the connection manager and a camera. Handlers are wired through public fields, through
 * private serialized fields set by reflection, and through onClick listeners. Prefabs sit under an
 * inactive parent, so they stay asleep and unseen by Screen until Instantiate copies them to the
 * root. Host.LoadScene runs Build with loading set, so no Awake runs before every object exists.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds what the game's Unity scene file holds, with blank placeholder art; prefabs wait under inactive "Prefabs".
/// </summary>
public static class Scene
{
    public static void Build()
    {
        // The five managers share one object so each can reach another with GetComponent:
        // GameManager.Awake takes PanelManager, and SocialManager.Share takes ScoreManager.
        Transform canvas = new GameObject("Canvas", typeof(GameManager), typeof(PanelManager), typeof(ScoreManager),
            typeof(SocialManager), typeof(CoinManager)).transform;
        Transform prefabs = new GameObject("Prefabs").transform;
        // Copies made by Instantiate have no parent, so they come out active while these originals
        // stay asleep.
        prefabs.gameObject.SetActive(false);

        GameOverManager gameOver = Add<GameOverManager>("GameOverPanel", canvas);
        Transform panel = gameOver.transform;
        // Each button's handler is wired as its onClick listener; the field receives the button's
        // GameObject.
        gameOver.tapToContinueButton = Button("TapToContinue", panel, gameOver.OnClickTapToContinueButton);
        gameOver.reviveText = Label("ReviveText", panel, "复活?").gameObject;
        gameOver.reviveButton = Button("Revive", panel, gameOver.OnClickReviveButton);
        gameOver.retryButton = Button("Retry", panel, gameOver.OnClickRetryButton);
        gameOver.bestScoreText = Label("BestScore", panel);
        gameOver.scoreText = Label("Score", panel);
        gameOver.coinManager = canvas.GetComponent<CoinManager>();
        gameOver.surpriseBoxController = Add<SurpriseBoxController>("SurpriseBox", panel);
        // Six labels, 0 to 5, under the revive text, set by reflection because the field is
        // private.
        SetField(gameOver, "numbers", Enumerable.Range(0, 6).Select(i => Label("Number" + i, gameOver.reviveText.transform, i.ToString()).gameObject).ToArray());
        Transform bottom = Add<Transform>("ButtonBottom", panel);
        SetField(gameOver, "buttonBottom", bottom.gameObject);
        Button("Leaderboard", bottom, gameOver.OnClickLeaderboardButton);
        Button("Share", bottom, gameOver.OnClickShareButton);
        Button("Rate", bottom, gameOver.OnClickRateButton);
        Button("RemoveAds", bottom, gameOver.OnClickRemoveAds);
        // Hidden after its children are made, so the panel starts closed until something shows it,
        // such as Program's show command.
        panel.gameObject.SetActive(false);

        PanelManager panelManager = canvas.GetComponent<PanelManager>();
        GameObject warning = panelManager.warningPanel = Add<Transform>("WarningPanel", canvas).gameObject;
        panelManager.warningText = Label("Warning", warning.transform);
        // The close button hides the panel directly; PanelManager only opens it.
        Button("CloseWarning", warning.transform, () => warning.SetActive(false));
        warning.SetActive(false);

        // Left active, so the tip shows from the start.
        TipController tip = Add<TipController>("Tip2Panel", canvas);
        Button("Tip2Ok", tip.transform, tip.OnClickTip2Button);

        // The hammer object is itself the button, with its own Animator and AudioSource; a click
        // calls ClickHammer.
        HammerController hammer = Add<HammerController>("Hammer", canvas, typeof(Button), typeof(Animator), typeof(AudioSource));
        hammer.GetComponent<Button>().onClick.AddListener(hammer.ClickHammer);
        Add<Image>("HammerIcon", hammer.transform);
        hammer.priceText = Label("HammerPrice", hammer.transform);
        hammer.coinPrice = Label("CoinIcon", hammer.transform, "coin").gameObject;
        hammer.rvPrice = Label("VideoIcon", hammer.transform, "video").gameObject;
        // With RectTransform as T, the constructor makes it the object's transform; the Animator
        // on this swing object is also the hit animator set next.
        hammer.hammerPositionAnim = Add<RectTransform>("HammerSwing", hammer.transform, typeof(Animator));
        hammer.hammerHitAnin = hammer.hammerPositionAnim.GetComponent<Animator>();
        hammer.coinManager = canvas.GetComponent<CoinManager>();
        // The marker is a prefab under Prefabs; Screen lists the alpha of each active copy.
        hammer.circleRotating = Add<HammerXController>("Marker", prefabs, typeof(SpriteRenderer)).gameObject;

        HexGridManager grid = Add<HexGridManager>("HexGridManager", null);
        grid.availableHexNumbers = Enumerable.Range(1, 9).ToList();
        grid.hexPrefabs = Enumerable.Range(1, 9).Select(i => Add<SpriteRenderer>("Sprite" + i, prefabs).gameObject).ToArray();
        grid.hexColorPrefabs = Enumerable.Range(1, 10).Select(i => Add<SpriteRenderer>("Color" + i, prefabs).gameObject).ToArray();
        grid.hex9Bomb = Add<SpriteRenderer>("BombSprite", prefabs).gameObject;
        // The clip's name is what the AudioSource stub prints when the clip plays.
        Add<Hex>("Hex", prefabs, typeof(AudioSource)).maxHexSound = new AudioClip { name = "MaxHexSound" };
        HexBomb bomb = Add<HexBomb>("Bomb", prefabs, typeof(Animator), typeof(AudioSource), typeof(SpriteRenderer));
        bomb.boomAppear = new AudioClip { name = "BoomAppearSound" };
        // The bomb prefab starts at scale zero with its Animator off, and copies keep both.
        bomb.GetComponent<Animator>().enabled = false;
        bomb.transform.localScale = Vector3.zero;
        // A bare object that Lay copies as the link between hexes laid together.
        Add<Transform>("Connector", prefabs);
        Add<ConnectionManager>("ConnectionManager", null);
        // Camera.main finds this as the only Camera.
        Add<Camera>("Main Camera", null);
    }

    // A new object under parent with a component T, and others, returning T.
    private static T Add<T>(string name, Transform parent, params Type[] others) where T : Component
    {
        // T goes first among the types. When T is Transform or RectTransform it becomes the
        // object's own transform, and no extra component is added.
        GameObject o = new GameObject(name, others.Prepend(typeof(T)).ToArray());
        // A null parent leaves the object at the root, where LoadScene wakes it.
        o.transform.SetParent(parent);
        return o.GetComponent<T>();
    }

    private static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// Returns the GameObject rather than the Button, since the panel fields take objects.
    /// </summary>
    private static GameObject Button(string name, Transform parent, UnityAction onClick)
    {
        Button button = Add<Button>(name, parent);
        button.onClick.AddListener(onClick);
        return button.gameObject;
    }

    // A [SerializeField] private field, as scene loading sets it.
    private static void SetField(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
