/*
 * Plays the game's scene through text commands and checks what each screen, button and board
 * shows. Each test instance gets its own temporary PlayerPrefs file and a console capture,
 * launches the scene in the constructor, and then drives it with the command helper. The helpers
 * read text, visibility, grid cells and screen lines from the running scene. Some tests quit and
 * relaunch on the same prefs file to check that values persist.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test plays the example's scene with empty PlayerPrefs; one class, so one test at a time, as the stand-in needs.
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test starts from a fresh, empty prefs
    /// file.
    /// </summary>
    private readonly string prefs = Path.GetTempFileName();
    /// <summary>
    /// Console output is collected here so tests can search for sound, platform and share messages.
    /// </summary>
    private readonly StringWriter log = new StringWriter();

    public GameTests()
    {
        // Redirecting the console before launching catches messages that appear during startup.
        Console.SetOut(log);
        Launch();
    }

    private void Launch()
    {
        // One frame after starting lets the scene finish setting itself up before a test inspects
        // it.
        Host.Start(prefs, Scene.Build);
        Host.Frame();
    }

    private static void Do(params string[] commands)
    {
        // A command returns an empty string on success, so any other text fails the test with that
        // message.
        foreach (string command in commands)
            Assert.Equal("", Program.Do(command));
    }

    private static T Get<T>(string name) => Program.Get<T>(name);
    private static string Text(string name) => Get<Text>(name).text;
    private static bool Shown(string name) => Program.Find(name).activeInHierarchy;
    /// <summary>
    /// The screen dump has one labelled line per item; First throws if no line starts with the
    /// given head.
    /// </summary>
    private static string Line(string head) => Program.Screen().Split('\n').First(l => l.StartsWith(head));
    /// <summary>
    /// Grid cells are indexed column first, then row.
    /// </summary>
    private static Transform Cell(int c, int r) => Get<HexGridManager>("HexGridManager").hexGrid[c, r];
    private static string Child(Transform tile) => tile.GetChild(0).gameObject.name;
    private static bool Playing => GameManager.Instance.IsPlay();
    /// <summary>
    /// The property is write-only and puts coins straight into the Canvas coin manager.
    /// </summary>
    private static int Coins { set => Get<CoinManager>("Canvas").Coin = value; }

    [Fact]
    public void GameOverPanelCountsUpAndShowsTheBest()
    {
        Do("score 100", "show GameOverPanel");
        // Half a second in, the score is still counting toward 100, so it sits strictly between 1
        // and 99.
        Assert.InRange(int.Parse(Text("Score")), 1, 99);
        Do("wait 0.5");
        Assert.Equal("100", Text("Score"));
        Assert.Equal("最高纪录 100", Text("BestScore"));
        Do("wait 5", "click Retry", "score 40", "show GameOverPanel");
        // A score of 40 does not beat 100, and the expected best-score text then has two spaces
        // before the number.
        Assert.Equal("最高纪录  100", Text("BestScore"));
    }

    [Fact]
    public void ReviveCountsDownFiveSecondsThenContinues()
    {
        Do("score 35", "show GameOverPanel");
        Assert.True(Shown("Revive") && Shown("Number5"));
        Do("wait 1");
        // The countdown shows one number per second, from Number5 down.
        Assert.True(Shown("Number4") && !Shown("Number5"));
        Do("wait 4");
        Assert.True(Shown("Retry") && !Shown("Revive") && !Playing);
    }

    [Fact]
    public void ReviveNeedsThirtyFivePercentOfTheDaysBestOnceAGame()
    {
        // With a day's best of 100, the threshold is 35 percent: 34 gets no revive offer and 35
        // does.
        Do("score 100", "show GameOverPanel", "wait 5", "click Retry", "score 34", "show GameOverPanel");
        Assert.False(Shown("Revive"));
        // Once a game has used its revive, a second game over in that game offers none.
        Do("click Retry", "score 35", "show GameOverPanel", "click Revive", "show GameOverPanel");
        Assert.False(Shown("Revive"));
        // Moving the daily-best timestamp back one day expires the day's best, so a score of 20
        // qualifies again.
        PlayerPrefs.SetString("BestScore24Time", (DateTime.UtcNow.Ticks - TimeSpan.TicksPerDay).ToString());
        Do("click Retry", "score 20", "show GameOverPanel");
        Assert.True(Shown("Revive"));
    }

    [Fact]
    public void ReviveButtonRevivesOnlineAndWarnsOffline()
    {
        // One second into the countdown the game goes offline, so Revive only brings up the
        // warning.
        Do("score 10", "show GameOverPanel", "wait 1", "offline", "click Revive");
        Assert.Equal("无网络连接", Text("Warning"));
        Do("click CloseWarning", "wait 1");
        // Closing the warning does not stop the countdown: 5, then 4 after the first second, then
        // 3 after the next.
        Assert.True(Shown("Number3"));
        Do("online", "click Revive", "wait 5");
        Assert.True(!Shown("GameOverPanel") && GameManager.Instance.IsReviveRequested && Playing);
    }

    [Fact]
    public void ContinueEndsTheGameAndRetryStartsANewOne()
    {
        Coins = 7;
        // Tapping to continue skips the revive: after one second the Retry button shows and play
        // has stopped.
        Do("hex 0 0 1", "score 100", "show GameOverPanel", "click TapToContinue", "show ReviveText", "wait 1");
        Assert.True(Shown("Retry") && Shown("Number5") && !Shown("Revive") && !Playing);
        Do("click Retry");
        // A retry keeps the 7 coins and clears the board.
        Assert.Equal("coins:   7\nboard:   ", Line("coins") + "\n" + Line("board"));
        ScoreManager score = Get<ScoreManager>("Canvas");
        Assert.Equal((0, 100), (score.Score, score.GetBestScore()));
        Assert.True(Playing);
        // Retry starts a new game, yet a countdown-finished callback arriving after it still ends
        // play.
        Get<GameOverManager>("GameOverPanel").OnReviveCountdownAnimationFinished();
        Assert.False(Playing);
    }

    [Fact]
    public void SocialButtonsReachThePlatform()
    {
        Do("score 12", "show GameOverPanel", "click Leaderboard", "click Share", "click Rate");
        // The log must show, in this order, the leaderboard call, URL-encoded share text
        // containing the score 12, and the store page opening.
        Assert.Matches("leaderboard(.|\n)*%E5%BD%95%2012%20(.|\n)*Opens https://play", log.ToString());
    }

    [Fact]
    public void HammerPriceAndButtonFollowCoinsBoardTipAndTheSavedPrice()
    {
        // With no coins the hammer offers a video instead of a price.
        Assert.True(Shown("VideoIcon") && !Shown("CoinIcon"));
        Coins = 20;
        Do("click Tip2Ok", "hex 0 0 1");
        // Closing tip two and putting one hex on the board lets 20 coins buy the hammer.
        Assert.True(Shown("CoinIcon") && !Shown("VideoIcon") && Get<Button>("Hammer").interactable);
        Do("click Hammer", "tap 0 0", "wait 1");
        Host.Quit();
        Launch();
        // The doubled price of 40 survives a relaunch, and the empty board leaves the hammer
        // disabled.
        Assert.Equal("40", Text("HammerPrice"));
        Assert.False(Get<Button>("Hammer").interactable);
        Do("show GameOverPanel");
        Host.Quit();
        Launch();
        // A game over resets the saved price, so the next launch shows 20 again.
        Assert.Equal("20", Text("HammerPrice"));
    }

    [Fact]
    public void HammerRemovesTheTappedHexAndDoublesItsPrice()
    {
        Coins = 50;
        Do("click Tip2Ok", "hex 0 0 1 0 2 2", "click Hammer");
        // Arming the hammer with 50 coins places one target marker.
        Assert.Equal("markers: -0.56 -0.56", Line("markers"));
        Do("tap 0 0.5");
        // A hit costs 20, leaving 30 coins, doubles the price to 40 and removes the markers.
        Assert.Equal(("coins:   30", "40", "markers: "), (Line("coins"), Text("HammerPrice"), Line("markers")));
        Do("wait 0.5");
        // Half a second later only the untouched hex at 0,2 is left, so exactly one connection is
        // expected.
        Assert.Equal("board:   0,0=1", Line("board"));
        Assert.Single(Get<ConnectionManager>("ConnectionManager").connections);
    }

    [Fact]
    public void HammerMissDisarmsAndAHitPaysOnlyWhatIsThere()
    {
        Coins = 20;
        // A tap on an empty spot disarms the hammer and allows power-ups again.
        Do("click Tip2Ok", "hex 0 0 1", "click Hammer", "tap 2 3", "wait 0.1");
        Assert.True(Line("markers") == "markers: " && GameManager.Instance.IsPowerUpAble);
        Do("click Hammer");
        Coins = 5;
        // Coins are cut to 5 after arming, and the hit leaves them at 5 while the price still
        // doubles to 40.
        Do("tap 0 0");
        Assert.Equal(("coins:   5", "40"), (Line("coins"), Text("HammerPrice")));
    }

    [Fact]
    public void HammerWithoutCoinsAsksForAVideoOnlineAndWarnsOffline()
    {
        Do("click Tip2Ok", "hex 0 0 1", "click Hammer");
        Assert.Contains("PublishingService is asked", log.ToString());
        Do("offline", "click Hammer");
        Assert.True(Shown("WarningPanel"));
    }

    [Fact]
    public void TargetMarkerAlphaPulses()
    {
        Coins = 20;
        Do("click Tip2Ok", "hex 0 0 1", "click Hammer");
        SpriteRenderer marker = Host.Objects.Last(o => o.name == "Marker").GetComponent<SpriteRenderer>();
        // The marker's alpha is sampled once per frame for 100 frames.
        float[] alphas = Enumerable.Range(0, 100).Select(_ => { Host.Frame(); return marker.color.a; }).ToArray();
        // The expected peak is 0.72 and the expected low is -1.52, and the last two samples are
        // rising.
        Assert.Equal((0.72, -1.52), (Math.Round(alphas.Max(), 3), Math.Round(alphas.Min(), 3)));
        Assert.True(alphas[99] > alphas[98]);
    }

    [Fact]
    public void NewHexTakesANumberGrowsInAndARaiseSwapsItsSprite()
    {
        // A number of -1 asks the grid to pick one, which must fall between 1 and 9.
        Do("hex 0 0 -1");
        Transform tile = Cell(0, 0);
        Hex hex = tile.GetComponent<Hex>();
        // The sprite child starts below its resting scale of 0.5 and reaches it after 0.2 seconds.
        Assert.True(hex.HexNumber is >= 1 and <= 9 && Child(tile) == "Sprite" + hex.HexNumber && tile.GetChild(0).localScale.x < 0.5f);
        Do("wait 0.2");
        Assert.Equal(0.5f, tile.GetChild(0).localScale.x);
        hex.HexNumber = 7;
        // Raising 7 to 8 swaps the sprite child and leaves exactly one child.
        hex.IncreaseHexNumber();
        Do("wait 0.2");
        Assert.True(log.ToString().Contains("Hex plays its sound") && Child(tile) == "Sprite8" && tile.childCount == 1);
    }

    [Fact]
    public void HexShowsMaxAndBombNumbersAndItsMovesEndWhereSent()
    {
        // A number of 10 places a bomb sprite, and raising an 8 plays the max-hex sound.
        Do("hex 0 0 8 2 0 10");
        Transform tile = Cell(0, 0);
        Hex hex = tile.GetComponent<Hex>();
        Assert.Equal("BombSprite", Child(Cell(2, 0)));
        hex.IncreaseHexNumber();
        Assert.Contains("Hex plays MaxHexSound", log.ToString());
        Do("wait 0.2");
        hex.StartMerge(new Vector2(1, 1));
        Do("wait 0.2");
        // After merging toward (1,1), the tile's child is Color9 and it sits at x 1.
        Assert.Equal(("Color9", 1f), (Child(tile), tile.position.x));
        hex.StartToTargetPos(new Vector2(2, 1));
        Do("wait 0.1");
        Assert.Equal(2f, tile.position.x);
        hex.StartDisappear(Vector3.zero);
        Cell(2, 0).GetComponent<Hex>().StartDisappear2(Vector3.zero);
        Do("wait 0.3");
        // Both disappear calls empty the board within 0.3 seconds.
        Assert.Equal("board:   ", Line("board"));
    }

    [Fact]
    public void NewHexNumbersNeverRepeatThriceInAPieceAndNineIsThinned()
    {
        HexGridManager grid = Get<HexGridManager>("HexGridManager");
        grid.availableHexNumbers = new() { 1, 2 };
        Do("hex 0 0 -1 0 2 -1 0 4 -1 0 6 -1");
        // With only 1 and 2 to pick from, the four cells come out as two 1s and two 2s, with no
        // number three times.
        Assert.Equal(new[] { 1, 1, 2, 2 }, new[] { 0, 2, 4, 6 }.Select(r => Cell(0, r).GetComponent<Hex>().HexNumber).Order());
        grid.availableHexNumbers = new() { 1, 9 };
        // These loops fill columns 1 to 6 with eight rows each, rows of matching parity, which is
        // 48 picked hexes.
        for (int c = 1; c < 7; c++)
            for (int r = c % 2; r < 16; r += 2)
                Do($"hex {c} {r} -1");
        // After those picks, 9 has been dropped from the pool and only 1 is left.
        Assert.Equal(new() { 1 }, grid.availableHexNumbers);
    }

    [Fact]
    public void MergePassJoinsThreesRepeatedlyAndLeavesPairsAndMaxHexes()
    {
        Coins = 20;
        // The hammer tap clears the 7 at 4,0 and starts the merge pass. The three 2s join into a
        // 3, which then joins the two 3s into a 4 at 0,0, while the pair of 5s and the three 9s
        // stay.
        Do("click Tip2Ok", "hex 0 0 3 0 2 3", "hex 1 1 2 1 3 2 2 2 2", "hex 5 1 9 6 0 9 6 2 9", "hex 0 12 5 0 14 5", "hex 4 0 7",
            "click Hammer", "tap 1.732 0", "wait 1.5");
        Assert.Equal("board:   0,0=4 0,12=5 0,14=5 5,1=9 6,0=9 6,2=9", Line("board"));
        Assert.Equal(7, Host.Objects.Count(o => o.name == "Hex"));
    }

    [Fact]
    public void BombRemovesTheHexUnderItAndItselfOrSkipsAHexAlreadyGone()
    {
        // The first bomb removes the hex at 0,0 along with itself, and the second finds that cell
        // already empty.
        Do("hex 0 0 1 0 2 1", "bomb 0 0", "bomb 0 0", "wait 0.2");
        Assert.Equal("board:   0,2=1", Line("board"));
        Assert.Single(Get<ConnectionManager>("ConnectionManager").connections);
        Assert.True(Host.Objects.Last(o => o.name == "Bomb").GetComponent<Animator>().enabled);
        Do("wait 0.5");
        // After another half second, exactly one Bomb object remains in the scene.
        Assert.Single(Host.Objects, o => o.name == "Bomb");
        Assert.Contains("Bomb plays BoomAppearSound", log.ToString());
    }

    [Fact]
    public void ClosingTipTwoUnlocksTheHammerAtItsNextRefresh()
    {
        Do("hex 0 0 1");
        // While tip two is still open the hammer stays disabled even with a hex on the board.
        Assert.False(Get<Button>("Hammer").interactable);
        // Closing the tip takes effect only when the next hex placement refreshes the button.
        Do("click Tip2Ok", "hex 2 0 1");
        Assert.True(!Shown("Tip2Panel") && Get<Button>("Hammer").interactable);
    }
}
