/*
 * Drives the level scene through World's text commands (touch, release, wait, click, key, play)
 * and through direct calls to Game's BallCollider, FloorCollider and PaddleCollider, which take
 * the place of the physics callbacks. Hit and BreakAll advance Engine one frame after each round
 * of collisions, so every hit lands in its own frame. Each test enters a level with ToLevel. It
 * then checks the state the game leaves behind: Game's state and score, LevelsManager's moves and
 * stars, PlayerPrefs, the Firebase database and the logged Output.
 */
using System.Linq;
using Firebase.Database;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameManager.GameState;
using static BlockBase.TypeBrick;

// The level scene and the rules beneath it, played through the host's commands.
public class GameTests : World
{
    static LevelsManager Levels => LevelsManager.Instance;
    /// <summary>
    /// ToArray copies the list, so an index keeps naming the same brick after others break; a
    /// broken brick's entry then compares equal to null, which the tests check.
    /// </summary>
    static GameObject[] Bricks() => Levels.Bricks.ToArray();
    static BlockBase Kind(GameObject brick) => brick.GetComponent<BlockBase>();
    static Vector3 BallAt => Find("Ball").transform.position;

    // what the ball's OnCollisionEnter2D reports, one hit a frame
    static void Hit(GameObject go)
    {
        // Calls the handler directly and advances one frame, so the hit's effects settle before
        // the next hit or assertion.
        Game.BallCollider(go);
        Engine.Step(1);
    }

    static void BreakAll()
    {
        // Each pass hits every listed brick once and steps a frame. Bricks that need several hits,
        // like gold, take several passes, and the loop ends only when bricksNumber reaches zero.
        while (Game.bricksNumber > 0)
        {
            foreach (GameObject brick in Bricks())
                Game.BallCollider(brick);
            Engine.Step(1);
        }
    }

    /// <summary>
    /// Copies the object named bonus + "Bonus" to an offset from the paddle, e.g. Drop("Star", 2,
    /// 3) puts a star 2 units right of it and 3 above.
    /// </summary>
    static GameObject Drop(string bonus, float dx, float dy) =>
        Object.Instantiate(Find(bonus + "Bonus"), Find("Paddle").transform.position + new Vector3(dx, dy), Quaternion.identity);

    static string Art(string button) => Find(button).GetComponent<Image>().sprite.name;

    /// <summary>
    /// Reads the value stored for this player under Retro/Users/&lt;PlayerId&gt;/path, blocking on
    /// the task; null when nothing is stored there.
    /// </summary>
    static string Figure(string path) => FirebaseDatabase.DefaultInstance.RootReference
        .Child("Retro/Users/" + PlayerPrefs.GetString("PlayerId") + "/" + path).GetValueAsync().Result.Value?.ToString();

    [Fact]
    public void ALevelIsBuiltFromItsFile()
    {
        ToLevel(6);
        GameObject[] b = Bricks();
        // Each brick is written as its type then its score, in list order.
        Assert.Equal("gold200 purple20 purple20 purple20 bomb250 bomb250 purple20 purple20 purple20 gold200 "
            + "block10 bronze50 purple20 purple20 silver100 silver100 purple20 purple20 bronze50 block10",
            string.Join(" ", b.Select(x => Kind(x).CurrentType + "" + Kind(x).ScoreBrick)));
        // Ten to a row: b[1] lies right of b[0], and b[10], first of the second row, lies below
        // it.
        Assert.True(b[1].transform.position.x > b[0].transform.position.x && b[10].transform.position.y < b[0].transform.position.y);
        // Level 6 gives 40 moves and 18 bricks to break, though 20 are built.
        Assert.Equal(("6", "40", "0/18"), (Text("Level"), Text("Moves"), Text("Bricks")));
        Assert.Equal(1400, Find("ScoreBar").GetComponent<Slider>().maxValue);

        Run("wait 1.5"); // the -13 bricks (3 and 6) have faded out
        // A faded brick's collider is off, so the ball passes through it, while a purple20 brick
        // that does not fade stays solid.
        Assert.False(b[3].GetComponent<Collider2D>().enabled || b[6].GetComponent<Collider2D>().enabled);
        Assert.Equal(0, b[3].GetComponentInChildren<SpriteRenderer>().color.a);
        Assert.True(b[2].GetComponent<Collider2D>().enabled);
        Run("wait 3"); // and back in
        Assert.True(b[3].GetComponent<Collider2D>().enabled);
        Assert.Equal(1, b[3].GetComponentInChildren<SpriteRenderer>().color.a);
    }

    [Fact]
    public void PlayingBreaksBricksForScore()
    {
        ToLevel(6);
        GameObject[] b = Bricks();
        Run("touch 270", "wait 0.5"); // the paddle under the finger, over brick 12 (column 2)
        // Pixel 270 of 1080 is a quarter across: the stub's ScreenToWorldPoint gives (0.25 - 0.5)
        // * 2 * 5 * 1080/1920 = -1.40625 for a camera of size 5 at x 0.
        Assert.Equal(-1.406f, Find("Paddle").transform.position.x, 2);
        // Touching only moves the paddle; the ball leaves it at release.
        Assert.Equal(NONE, Game.CurrentGameState);
        Run("release");
        Assert.Equal(Playing, Game.CurrentGameState);
        // Up to 150 frames, two and a half seconds, for the ball to reach the first brick.
        for (int i = 0; i < 150 && Game.Score == 0; i++)
            Engine.Step(1);
        Assert.Equal(20, Game.Score);
        Assert.True(b[12] == null);

        // Gold steps down one kind a hit: silver, then bronze, then other; the fourth hit breaks
        // it.
        foreach (var kind in new[] { silver, bronze, other })
        {
            Hit(b[0]);
            Assert.Equal(kind, Kind(b[0]).CurrentType);
        }
        Hit(b[0]);
        Assert.True(b[0] == null);
        Hit(b[10]);
        Assert.Equal(block, Kind(b[10]).CurrentType);
        // 20 for the purple brick 12 plus 200 for the gold one; the hit on the block scored
        // nothing.
        Assert.Equal(220, Game.Score);

        Hit(b[4]); // a bomb: its neighbour bomb, and theirs, go too
        Assert.Equal("1 2 7 8 9 10 11 17 18 19", string.Join(" ", Enumerable.Range(1, 19).Where(i => b[i] != null)));
        // The blast took bombs 4 and 5, purples 3, 6, 13 and 16 and silvers 14 and 15, and scored
        // each of them.
        Assert.Equal(220 + 2 * 250 + 4 * 20 + 2 * 100, Game.Score);
        // Brick 12, the gold brick and the eight of the blast make 10 of 18.
        Assert.Equal("10/18", Text("Bricks"));
    }

    // breaks bricks in the columns asked for, as the ball's hits do, until one drops a bonus: the last object made
    static GameObject BreakUntilADrop(System.Func<float, bool> column)
    {
        // Right after each hit the newest object is checked for BounusMove, so a dropped bonus is
        // found as the last one made.
        foreach (GameObject brick in Bricks().Where(b => column(b.transform.position.x)))
        {
            Game.BallCollider(brick);
            if (Engine.Objects.Last().GetComponent<BounusMove>() != null)
                return Engine.Objects.Last();
        }
        return null;
    }

    [Fact]
    public void BonusesAreCaughtByThePaddleOrLostAtTheFloor()
    {
        ToLevel(1);
        // Seeded so the same bricks drop bonuses on every run.
        UnityEngine.Random.InitState(2);
        // The second drop must lie more than a unit to the side of the first, so a paddle under
        // the first does not catch it.
        GameObject live = BreakUntilADrop(x => true), missed = BreakUntilADrop(x => Mathf.Abs(x - live.transform.position.x) > 1);
        Assert.Equal("Live", live.tag); // both wait up there until the ball is launched
        // 540 is the screen's centre, and 1080 pixels span 2 * 5 * 1080/1920 = 5.625 units, which
        // is 192 pixels a unit.
        Run("touch " + (540 + live.transform.position.x * 192), "wait 0.5", "release"); // the paddle under one (192 pixels a unit), the ball straight up
        for (int i = 0; i < 600 && live.GetComponent<Collider2D>().enabled; i++)
            Engine.Step(1);
        Run("click Pause"); // caught: the ball held while the bonus flies to the moves
        int moves = Levels.LimitLevel;
        Run("wait 1");
        // The caught bonus adds five moves.
        Assert.Equal(moves + 5, Levels.LimitLevel);
        Assert.True(live == null);
        Run("click Resume", "wait 1");
        Assert.True(missed == null);
        Assert.Equal(Playing, Game.CurrentGameState);
    }

    [Fact]
    public void EachPaddleBounceSpendsAMoveUntilTheLevelIsLost()
    {
        ToLevel(1);
        Run("touch 270", "wait 0.5", "release");
        for (int i = 0; i < 300 && Levels.LimitLevel == 30; i++)
            Engine.Step(1);
        Assert.Equal((29, 20), (Levels.LimitLevel, Game.Score)); // up to a brick and back onto the paddle
        GameObject paddle = Find("Paddle");
        // 29 more bounces spend the moves down to 0. The game still goes on at 0, and the next
        // bounce loses it.
        for (int i = 0; i < 29; i++)
            Hit(paddle);
        Assert.Equal((0, Playing), (Levels.LimitLevel, Game.CurrentGameState));
        Hit(paddle);
        Assert.Equal(Lose, Game.CurrentGameState);
        Assert.Equal(Vector2.zero, Find("Ball").GetComponent<Rigidbody2D>().velocity);
    }

    [Fact]
    public void AWinSavesStarsOpensTheNextLevelAndOffersNextRetryAndMap()
    {
        ToLevel(1);
        Run("play 150");
        Assert.Equal(Won, Game.CurrentGameState);
        Assert.Equal(3, Levels.GetStarsLevel());
        // A level's pref is its stars plus one (4 for three stars), pref 2 = 1 opens level 2, and
        // CurrentLevel moves on to 2.
        Assert.Equal((4, 1, 2), (PlayerPrefs.GetInt("1"), PlayerPrefs.GetInt("2"), PlayerPrefs.GetInt("CurrentLevel")));
        Run("wait 2");
        Assert.True(Shown("WinPopup") && Shown("WinStar1") && Shown("WinStar2") && Shown("WinStar3"));
        Assert.Equal(Game.Score.ToString(), Text("WinScore"));

        Run("click Next");
        Assert.Equal((2, NONE), (Levels.LevelNumber, Game.CurrentGameState));
        // Breaking every brick wins without playing the ball; the 1.5 s wait brings up the popup.
        BreakAll();
        Run("wait 1.5", "click Retry");
        Assert.Equal((2, 0), (Levels.LevelNumber, Game.Score));
        BreakAll();
        Run("wait 1.5", "click WinMap");
        Assert.Equal("Map", Engine.SceneName);
    }

    [Fact]
    public void LevelSixAsksForARatingBeforeTheWinPopup()
    {
        ToLevel(6);
        BreakAll();
        Run("wait 1.5");
        // On level 6 the rating popup comes first, and the win popup waits behind it.
        Assert.True(Shown("RateUsPopup") && !Shown("WinPopup"));
        Run("click Later");
        Assert.True(Shown("WinPopup") && !Shown("RateUsPopup"));
        Run("click Next"); // the last level: played again
        BreakAll();
        Run("wait 1.5");
        Assert.True(Shown("RateUsPopup"));
        Run("click Rate");
        Assert.True(Shown("WinPopup") && !Shown("RateUsPopup"));
        Assert.Equal(1, PlayerPrefs.GetInt("rateus"));
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.retro.brickbreaker", Output.ToString());
    }

    [Fact]
    public void ALostLevelCanGoOnAfterAVideoOrStartAgain()
    {
        ToLevel(1);
        Run("touch 270", "wait 0.5", "release", "touch 900", "wait 4"); // one brick, then the paddle moved away
        Assert.Equal(Lose, Game.CurrentGameState);
        Assert.True(Shown("LosePopup"));
        // Score 20, target 280 (level 1's first star) and 19 of its 20 bricks left.
        Assert.Equal(("20", "280", "19/20"), (Text("LoseScore"), Text("LoseTarget"), Text("LoseBricks")));

        Run("click WatchVideo");
        Assert.True(Shown("RewardPopup") && Shown("RewardSuccess") && !Shown("RewardFailed") && !Shown("LosePopup"));
        Run("click Continue");
        // Continuing puts the ball back on the paddle, not yet launched, with 33 moves.
        Assert.Equal((NONE, 33), (Game.CurrentGameState, Levels.LimitLevel));
        Assert.Equal(Find("Paddle").transform.position + new Vector3(0, 0.2f), BallAt);

        Run("release", "touch 100", "wait 4");
        Assert.Equal(Lose, Game.CurrentGameState);
        Run("click Again");
        // Starting again restores the level's opening values: no score, 20 bricks and 30 moves.
        Assert.Equal((NONE, 0, 20, 30), (Game.CurrentGameState, Game.Score, Game.bricksNumber, Levels.LimitLevel));
        Assert.False(Shown("LosePopup"));
        Run("touch 270", "wait 0.5", "release", "touch 900", "wait 4"); // a new video is offered after the first
        Assert.True(Shown("LosePopup") && Shown("WatchVideo"));
    }

    [Fact]
    public void PauseByButtonOrBackKeyHoldsTheBallUntilResumed()
    {
        ToLevel(1);
        Run("touch 270", "wait 0.5", "release", "wait 0.3");
        foreach (string pause in new[] { "click Pause", "key Escape" })
        {
            Run(pause, "wait 0.1");
            Assert.Equal(Pause, Game.CurrentGameState);
            Assert.True(Shown("PausePopup"));
            Vector3 held = BallAt;
            Run("wait 1");
            // The ball does not move while paused and moves again after Resume.
            Assert.Equal(held, BallAt);
            Run("click Resume", "wait 0.1");
            Assert.Equal(Playing, Game.CurrentGameState);
            Assert.False(Shown("PausePopup"));
            Assert.NotEqual(held, BallAt);
        }
    }

    [Fact]
    public void SoundAndMusicSwitchesInThePausePopupAreRemembered()
    {
        ToLevel(1);
        Run("touch 540", "release", "click Pause", "click Sound", "click Music");
        // A pref of 1 means switched off, as the Off sprites show.
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("SoundOn"), PlayerPrefs.GetInt("MusicOn")));
        Assert.Equal(("soundOff", "musicOff"), (Art("Sound"), Art("Music")));
        Assert.All(Find("SoundManager").GetComponentsInChildren<AudioSource>(), source => Assert.True(source.mute));

        // Out through the map and back into level 1: the switches are read back from the prefs.
        Run("click PauseMap", "click 1", "click Play", "wait 1");
        Assert.Equal(("soundOff", "musicOff"), (Art("Sound"), Art("Music")));
        Run("touch 540", "release", "click Pause", "click Sound");
        Assert.Equal((0, "soundOn"), (PlayerPrefs.GetInt("SoundOn"), Art("Sound")));
    }

    [Fact]
    public void TheBoosterOfferGivesItsBoosterAfterAnAd()
    {
        ToLevel(1);
        // Exactly one of the three offers is shown; the test follows whichever it is.
        string offer = Assert.Single(new[] { "RewardFireball", "RewardPaddle", "RewardMoves" }, Shown);
        // The offer panel sits at x -20 and is moved to -400 once the ad has been watched.
        Assert.Equal(-20, Find("BoosterReward").transform.position.x, 3);
        Run("click " + offer, "wait 0.5");
        Assert.Contains("Ad: rewarded video shown", Output.ToString());
        Assert.Equal(-400, Find("BoosterReward").transform.position.x, 3);
        // Each offer's effect: a fireball, a paddle collider 1.75 wide, or 35 moves, five more
        // than level 1's 30.
        if (offer == "RewardFireball")
            Assert.True(Shown("Fire") && Find("Ball").GetComponent<BallScript>().isFireBall);
        else if (offer == "RewardPaddle")
            Assert.Equal(1.75f, Find("Paddle").GetComponent<BoxCollider2D>().size.x, 3);
        else
            Assert.Equal(35, Levels.LimitLevel);
    }

    [Fact]
    public void ALostAndAWonLevelArePostedForThePlayer()
    {
        ToLevel(1);
        Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("PlayerId")));
        Run("touch 540", "release");
        Game.FloorCollider(Find("Ball")); // as the floor's OnTriggerEnter2D does
        Run("wait 0.5");
        // One failure is counted for level 1. The Level figure stays unset until a win, then reads
        // 1.
        Assert.Equal("1", Figure("Level Failed/level_1"));
        Assert.Null(Figure("Level"));
        Run("click Again");
        BreakAll();
        Run("wait 1.5");
        Assert.Equal("1", Figure("Level"));
    }

    [Fact]
    public void AFireballBreaksMetalInOneHitButNeitherItNorABombBreaksABlock()
    {
        PlayerPrefs.SetInt("Fireball", 1); // bought on the map
        ToLevel(5);
        // Entering the level used up the bought fireball.
        Assert.Equal(0, PlayerPrefs.GetInt("Fireball"));
        GameObject[] b = Bricks(); // 20 -12 -12 22 12 12 22 -12 -12 20 / 11 24 11 11 21 21 11 11 24 11
        Hit(b[3]);
        Hit(b[14]);
        Hit(b[9]);
        // The fireball broke b[3] and b[14] in one hit each, but b[9] stood.
        Assert.True(b[3] == null && b[14] == null && b[9] != null);
        Assert.Equal(150, Game.Score);
        Hit(b[11]);
        // The blast from b[11] took 1, 2, 10 and 12 around it but left b[0].
        Assert.True(b[0] != null && b[1] == null && b[2] == null && b[10] == null && b[12] == null);
    }

    [Fact]
    public void StarsFollowTheScoreAndAWinNeverLowersTheSavedOnes()
    {
        PlayerPrefs.SetInt("1", 4);
        PlayerPrefs.SetInt("2", 3);
        ToLevel(1); // stars at 280, 340, 400
        foreach (var (score, stars) in new[] { (279, 0), (280, 1), (339, 1), (340, 2), (399, 2), (400, 3) })
        {
            // The score is set directly, and one frame lets the stars and their icons catch up.
            Game.Score = score;
            Engine.Step(1);
            Assert.Equal(stars, Levels.GetStarsLevel());
            Assert.Equal(stars, new[] { "Star1", "Star2", "Star3" }.Count(Shown));
        }
        BreakAll();
        Game.Score = 300; // one star this time
        Run("wait 1.5");
        Assert.Equal(Won, Game.CurrentGameState);
        // The saved 4 is kept though this win earned one star, level 2 stays at 3, and
        // CurrentLevel is 2.
        Assert.Equal((4, 3, 2), (PlayerPrefs.GetInt("1"), PlayerPrefs.GetInt("2"), PlayerPrefs.GetInt("CurrentLevel")));
    }

    [Fact]
    public void MovesAndTheFloorCountOnlyWhilePlayingAndABonusIsCollectedOnce()
    {
        ToLevel(1);
        GameObject paddle = Find("Paddle"), ball = Find("Ball");
        Hit(paddle); // on the paddle
        Game.FloorCollider(ball);
        // Before launch, neither a paddle bounce nor the floor spends a move or ends the game, and
        // the same holds while paused.
        Assert.Equal((30, NONE), (Levels.LimitLevel, Game.CurrentGameState));
        Run("touch 540", "release", "click Pause");
        Hit(paddle);
        Game.FloorCollider(ball);
        Assert.Equal((30, Pause), (Levels.LimitLevel, Game.CurrentGameState));
        GameObject star = Drop("Star", 2, 3);
        Game.PaddleCollider(star);
        Game.PaddleCollider(star);
        // The same star given to the paddle twice is counted once: 50 points.
        Assert.Equal(50, Game.Score);
    }
}
