/*
 * Assembles the level scene in one pass: camera, walls sized to the screen's aspect, paddle and
 * ball, inactive brick and bonus templates, the managers, the HUD and popups, and the booster
 * offer. Objects are created before the components that reference them, and the managers receive
 * those references through Set and Add by field name. GameManager is added last, because it takes
 * the UiManager, ball, paddle, booster offer and bonus templates, all of which are built above it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

// The level scene: camera, walls, floor, paddle and ball, the level's bricks (LevelsManager), its rules
// (GameManager), the HUD and popups (UiManager), the booster offer and the bonus prefabs.
public static class GameScene
{
    public static void Create()
    {
        MainCamera();
        // Half the visible width in world units: the camera's orthographicSize of 5 is half the
        // view height, scaled by the aspect ratio, and 5f comes first so the division is done in
        // float. At 1920x1080 this is 5 * 1920 / 1080 ≈ 8.89. The side walls, centred at ±9.39 and
        // 1 wide, then have their inner faces at the screen edges, and the top wall's bottom face
        // sits at y = 5.
        float halfWidth = 5f * Screen.width / Screen.height;
        Wall("LeftWall", -halfWidth - 0.5f, 0, 1, 12);
        Wall("RightWall", halfWidth + 0.5f, 0, 1, 12);
        // 2 * halfWidth + 2 spans from the outer face of one side wall to the other, e.g. 19.78 at
        // 1920x1080.
        Wall("TopWall", 0, 5.5f, 2 * halfWidth + 2, 1);
        GameObject floor = Wall("Floor", 0, -5.5f, 2 * halfWidth + 2, 1);
        // As a trigger the floor lets the ball pass instead of bouncing it, and the overlap goes
        // as a trigger message to the floor's scripts, such as FloorScript.
        floor.GetComponent<BoxCollider2D>().isTrigger = true;
        floor.AddComponent<FloorScript>();

        GameObject paddle = Obj("Paddle", null, 0, -4);
        paddle.tag = "Paddle";
        paddle.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 0.1f);
        // Kinematic, so the paddle is moved by its script and is not pushed by collisions with the
        // ball.
        paddle.AddComponent<Rigidbody2D>().isKinematic = true;
        GameObject paddleArt = Obj("PaddleSprite", paddle.transform);
        paddleArt.transform.localScale = new Vector3(0.55f, 2.6f);
        paddleArt.AddComponent<SpriteRenderer>();
        // The bounds sit at ±halfWidth, the screen edges; these field names must match
        // PaddleScript's declarations exactly as written.
        var paddleScript = Add<PaddleScript>(paddle, "_leftBlockTransform", Obj("LeftBound", null, -halfWidth).transform,
            "_rightBLockTransform", Obj("RightBound", null, halfWidth).transform, "paddle", paddleArt);

        // The ball starts as a child of the paddle, 0.2 units above its centre, so it moves with
        // the paddle while parented.
        GameObject ball = Obj("Ball", paddle.transform, 0, 0.2f);
        ball.tag = "Ball";
        ball.AddComponent<CircleCollider2D>().radius = 0.1f;
        ball.AddComponent<Rigidbody2D>();
        var ballScript = Add<BallScript>(ball, "_speedY", 5f, "fireBall", Obj("Fire", ball.transform, active: false));

        // The Prefabs root is inactive, so the explosion, brick and bonus templates under it
        // neither run nor render and serve only as templates handed to the managers.
        GameObject prefabs = Obj("Prefabs", active: false);
        GameObject explosion = Obj("Explosion", prefabs.transform);
        explosion.AddComponent<ParticleSystem>();
        explosion.AddComponent<Destroy>();
        GameObject brick = Brick<BlockSimple>("Brick", prefabs, explosion);
        // Every colour sprite goes onto the one BlockSimple of the brick template, field by field;
        // a name BlockSimple does not declare makes Set throw.
        foreach (string colour in new[] { "blue", "green", "white", "red", "purple", "yellow", "silver", "bronze", "gold", "block", "bomb" })
            Set(brick.GetComponent<BlockSimple>(), colour, Art(colour));
        // LevelsManager gets the plain and bomb templates and an empty Bricks root as parent.
        Add<LevelsManager>(Obj("LevelsManager"), "brick", brick, "bomb", Brick<Block_Bomb>("Bomb", prefabs, explosion), "parentBrick", Obj("Bricks"));

        var bonuses = new List<GameObject>();
        foreach (string tag in new[] { "Star", "SuperStar", "Bomb", "Live" })
        {
            GameObject bonus = Obj(tag + "Bonus", prefabs.transform);
            bonus.tag = tag;
            bonus.transform.localScale = new Vector3(0.3f, 0.3f);
            bonus.AddComponent<BoxCollider2D>().isTrigger = true;
            bonus.AddComponent<Rigidbody2D>().isKinematic = true;
            bonus.AddComponent<SpriteRenderer>().sprite = Art(tag);
            Add<BounusMove>(bonus, "Speed", 2f);
            bonuses.Add(bonus);
        }

        UiManager ui = Ui();
        GameObject offer = Obj("BoosterReward");
        var reward = offer.AddComponent<BoosterReward>();
        var boosters = new List<GameObject>();
        // boosters.Count is read before the button is added, so the three buttons pass 0, 1 and 2,
        // their own index in _boosters.
        foreach (string name in new[] { "RewardFireball", "RewardPaddle", "RewardMoves" })
            boosters.Add(Button(name, offer.transform, reward, "OnClickReward", boosters.Count).gameObject);
        Set(reward, "_boosters", boosters);
        Button("CloseReward", offer.transform, reward, "Close");
        Add<GameManager>(Obj("GameManager"), "_uiManager", ui, "_ball", ballScript, "_paddle", paddleScript, "_boosterReward", reward,
            "_bonuses", bonuses.ToArray());
    }

    /// <summary>
    /// A static box collider centred at (x, y), sized width by height, with no Rigidbody2D.
    /// </summary>
    static GameObject Wall(string name, float x, float y, float width, float height)
    {
        GameObject wall = Obj(name, null, x, y);
        wall.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return wall;
    }

    /// <summary>
    /// Builds a template under prefabs: a collider, a Sprite child with a SpriteRenderer, and the
    /// block component T pointed at the shared explosion template.
    /// </summary>
    static GameObject Brick<T>(string name, GameObject prefabs, GameObject explosion) where T : BlockBase, new()
    {
        GameObject brick = Obj(name, prefabs.transform);
        brick.AddComponent<BoxCollider2D>();
        Obj("Sprite", brick.transform).AddComponent<SpriteRenderer>();
        Add<T>(brick, "explostionPrefab", explosion);
        return brick;
    }

    /// <summary>
    /// Builds the Canvas with every HUD element and popup, fills UiManager's fields by name, and
    /// wires each button to a UiManager method; the popups built with Panel start inactive.
    /// </summary>
    static UiManager Ui()
    {
        GameObject canvas = Obj("Canvas");
        var ui = canvas.AddComponent<UiManager>();
        Transform hud = Obj("Hud", canvas.transform, 0, 4.5f).transform;
        foreach (string name in new[] { "Level", "Moves", "Score", "Bricks" })
            Set(ui, name == "Moves" ? "_limit" : name == "Bricks" ? "_target" : "_" + name.ToLower(), Obj(name, hud).AddComponent<TextMeshProUGUI>());
        Set(ui, "_sliderBar", Obj("ScoreBar", hud).AddComponent<Slider>());
        Set(ui, "_barFill", Obj("BarFill", hud).AddComponent<Image>());
        Set(ui, "_barImage", Obj("BarImage", hud).AddComponent<Image>());
        for (int i = 1; i <= 3; i++)
            Set(ui, "_star" + i, Obj("Star" + i, hud, active: false).AddComponent<Image>());
        Set(ui, "scoreParticles", Obj("ScoreParticles", hud).AddComponent<ParticleSystem>());
        Set(ui, "movesParticles", Obj("MovesParticles", hud).AddComponent<ParticleSystem>());
        Button("Pause", hud, ui, "ShowPause");

        GameObject win = Panel("WinPopup", canvas.transform);
        Set(ui, "_winCanvas", win);
        Set(ui, "_winScore", Label("WinScore", win.transform));
        for (int i = 1; i <= 3; i++)
            Set(ui, "_winStar" + i, Obj("WinStar" + i, win.transform, active: false).AddComponent<Image>());
        Button("Next", win.transform, ui, "NextLevel");
        Button("Retry", win.transform, ui, "RetryLevel");
        Button("WinMap", win.transform, ui, "GoMap");

        GameObject lose = Panel("LosePopup", canvas.transform);
        Set(ui, "_loseCanvas", lose);
        foreach (string name in new[] { "LevelTextLose", "LoseScore", "LoseTarget", "LoseBricks" })
            Set(ui, name == "LevelTextLose" ? "_levelTextLose" : "_l" + name.Substring(1), Label(name, lose.transform));
        Set(ui, "_rewardButton", Button("WatchVideo", lose.transform, ui, "ShowRewarded"));
        Set(ui, "_againButton", Button("Again", lose.transform, ui, "AgainLevel"));
        Button("LoseMap", lose.transform, ui, "GoMap");

        GameObject reward = Panel("RewardPopup", canvas.transform, animated: false);
        Set(ui, "_rewardCanvas", reward);
        Set(ui, "_rewardSuccsess", Obj("RewardSuccess", reward.transform));
        Set(ui, "_rewardUnSuccsess", Obj("RewardFailed", reward.transform));
        // GetChild(0) and GetChild(1) are RewardSuccess and RewardFailed, in the order they were
        // created above; both buttons call AgainLevel.
        Button("Continue", reward.transform.GetChild(0), ui, "AgainLevel");
        Button("Restart", reward.transform.GetChild(1), ui, "AgainLevel");

        GameObject pause = Panel("PausePopup", canvas.transform);
        Set(ui, "_pauseCanvas", pause);
        Button("Resume", pause.transform, ui, "ContinueGame");
        Button("PauseMap", pause.transform, ui, "GoMap");
        Set(ui, "_soundButton", Button("Sound", pause.transform, ui, "SoundClick"));
        Set(ui, "_musicButton", Button("Music", pause.transform, ui, "MusicClick"));
        foreach (string sprite in new[] { "_soundOn", "_soundOff", "_musicOn", "_musicOff" })
            Set(ui, sprite, Art(sprite.Substring(1)));

        GameObject store = Panel("StorePopup", canvas.transform, animated: false);
        Set(ui, "_iapStore", store);
        // The close button calls SetActive(false) on the store panel itself, with no UiManager
        // method in between.
        Button("CloseStore", store.transform, store, "SetActive", false);

        GameObject rate = Panel("RateUsPopup", canvas.transform);
        Set(ui, "_rateUsCanvas", rate);
        // This button carries two persistent listeners: RateUs.Rateus and UiManager.CloseRateUs.
        Button("Rate", rate.transform, rate.AddComponent<RateUs>(), "Rateus").onClick.AddPersistentListener(ui, "CloseRateUs");
        Button("Later", rate.transform, ui, "CloseRateUs");
        return ui;
    }
}
