/*
 * Runs one level of a brick game. Start loads the level named by the "CurrentLevel" pref and
 * counts its bricks. It also applies boosters bought earlier, each stored as a pref set to 1 and
 * reset after use, then opens the reward offer. Collisions arrive through BallCollider,
 * PaddleCollider and FloorCollider. A released touch moves the state from NONE to Playing.
 * Clearing the last brick moves it to PreWin, then to Won a second later. A floor hit or running
 * out of paddle hits moves it to Lose, and RestBallPaddle returns it to NONE.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; set; }

    public enum GameState { NONE, Playing, Pause, PreWin, Won, Lose }

    public GameState CurrentGameState;
    public int Score;
    public int bricksNumber;
    public int startBricks;
    public float TimeGameplay;

    [SerializeField] private UiManager _uiManager;
    [SerializeField] private BallScript _ball;
    [SerializeField] private PaddleScript _paddle;
    [SerializeField] private BoosterReward _boosterReward;
    [SerializeField] private GameObject[] _bonuses;
    [SerializeField] private int _bonusChance = 10;
    [SerializeField] private int _starScore = 50, _superStarScore = 100, _bombScore = 150;

    private Vector3 _ballStart;
    private bool _fireBall;
    private GameObject _lastHit;

    private void Awake()
    {
        // Each new level's manager replaces the previous one here; Program reads it.
        Instance = this;
    }

    private void Start()
    {
        LevelsManager.Instance.GetLevel(PlayerPrefs.GetInt("CurrentLevel"));
        // Must follow GetLevel, which fills SumBricks. Both counters start equal for the progress
        // display.
        startBricks = bricksNumber = LevelsManager.Instance.SumBricks;
        _uiManager.OnBricksChange(startBricks, bricksNumber);
        _ballStart = _ball.transform.localPosition;

        foreach (Booster booster in System.Enum.GetValues(typeof(Booster)))
        {
            // For example, pref "Paddle" = 1 enlarges the paddle now and is reset to 0, so each
            // purchase lasts one level.
            if (PlayerPrefs.GetInt(booster.ToString()) == 1)
            {
                UseBooster(booster);
                PlayerPrefs.SetInt(booster.ToString(), 0);
            }
        }
        _boosterReward.OnRewardBooster = UseBooster;
        _boosterReward.Open();
    }

    private void Update()
    {
        // Cleared every frame, which resets the one-hit-a-frame rule in BallCollider.
        _lastHit = null;
        if (CurrentGameState == GameState.Playing)
        {
            TimeGameplay += Time.deltaTime;
        }
        else if (CurrentGameState == GameState.NONE && Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            _ball.StartBall();
            CurrentGameState = GameState.Playing;
        }
    }

    private void UseBooster(Booster booster)
    {
        switch (booster)
        {
            case Booster.Fireball:
                _fireBall = true;
                _ball.SetFireBall(true);
                break;
            case Booster.Paddle:
                _paddle.PaddleLarge();
                break;
            case Booster.Limit:
                LevelsManager.Instance.LimitLevel += 5;
                break;
        }
    }

    public void BallCollider(GameObject obj)
    {
        // The move limit drops only on paddle hits while Playing. With LimitLevel at 1, the first
        // hit leaves 0 and play goes on; the next hit makes it -1 and the level is lost.
        if (obj.tag == "Paddle" && CurrentGameState == GameState.Playing && --LevelsManager.Instance.LimitLevel < 0)
        {
            Lose();
        }
        else if (obj.tag == "Brick" && obj != _lastHit)
        {
            // one hit a frame: the ball may report the same brick twice
            _lastHit = obj;
            var brick = obj.GetComponent<BlockBase>();
            var type = brick.CurrentType;
            // Unbreakable blocks and bricks already exploding ignore the ball.
            if (type == BlockBase.TypeBrick.block || brick.IsExplosion)
            {
                return;
            }
            // Bronze, silver and gold take a hit instead of breaking, unless the fire ball is on,
            // which breaks them at once.
            if (!_fireBall && (type == BlockBase.TypeBrick.bronze || type == BlockBase.TypeBrick.silver || type == BlockBase.TypeBrick.gold))
            {
                ((BlockSimple)brick).HitMe();
                return;
            }
            BreakBrick(brick);
        }
    }

    private void BreakBrick(BlockBase brick)
    {
        // The position is kept before Destroy; the bonus drop and the bomb's reach use it.
        var position = brick.transform.position;
        brick.PlayAnimation();
        Score += brick.ScoreBrick;
        // Removed from the list before the bomb search, so the bomb does not find itself.
        LevelsManager.Instance.Bricks.Remove(brick.gameObject);
        Destroy(brick.gameObject);
        bricksNumber--;
        _uiManager.OnBricksChange(startBricks, bricksNumber);

        // One chance in _bonusChance: with 10, Range(0, 10) gives 0 one time in ten.
        if (_bonuses.Length > 0 && Random.Range(0, _bonusChance) == 0)
        {
            Instantiate(_bonuses[Random.Range(0, _bonuses.Length)], position, Quaternion.identity);
        }

        if (bricksNumber == 0)
        {
            _ball.StopBall();
            CurrentGameState = GameState.PreWin;
            // Win runs one second later by name, so the level stays in PreWin for that second.
            Invoke("Win", 1f);
        }

        if (brick.CurrentType == BlockBase.TypeBrick.bomb)
        {
            // neighbours lie one grid step away; the step is the brick prefab's size
            var step = LevelsManager.Instance.brick.transform.localScale * 1.5f;
            foreach (var other in LevelsManager.Instance.Bricks.ToArray())
            {
                var near = other.GetComponent<BlockBase>();
                var distance = other.transform.position - position;
                if (!near.IsExplosion && near.CurrentType != BlockBase.TypeBrick.block && Mathf.Abs(distance.x) < step.x && Mathf.Abs(distance.y) < step.y)
                {
                    BreakBrick(near);
                }
            }
        }
    }

    private void Win()
    {
        CurrentGameState = GameState.Won;
        var level = LevelsManager.Instance.LevelNumber;
        // Stars are saved under the level number and only raised, never lowered.
        var stars = LevelsManager.Instance.GetStarsLevel() + 1;
        if (PlayerPrefs.GetInt(level.ToString()) < stars)
        {
            PlayerPrefs.SetInt(level.ToString(), stars);
        }

        var next = (level + 1).ToString();
        // The next level is unlocked only if its asset exists. A stored 0 becomes 1, and a higher
        // star value is kept. CurrentLevel moves on so the next Start loads that level.
        if (Resources.Load("Levels/" + next) != null)
        {
            if (PlayerPrefs.GetInt(next) == 0)
            {
                PlayerPrefs.SetInt(next, 1);
            }
            PlayerPrefs.SetInt("CurrentLevel", level + 1);
        }
    }

    private void Lose()
    {
        _ball.StopBall();
        CurrentGameState = GameState.Lose;
    }

    public void PaddleCollider(GameObject obj)
    {
        var col = obj.GetComponent<Collider2D>();
        if (obj.GetComponent<BounusMove>() == null || !col.enabled)
        {
            return;
        }
        // Disabling the collider first makes each bonus count once, even if the paddle reports it
        // again.
        col.enabled = false;
        _uiManager.CollectBonus(obj);
        if (obj.tag == "Star")
        {
            Score += _starScore;
        }
        else if (obj.tag == "SuperStar")
        {
            Score += _superStarScore;
        }
        else if (obj.tag == "Bomb")
        {
            Score += _bombScore;
        }
    }

    public void FloorCollider(GameObject obj)
    {
        // Falling bonuses are removed; the ball loses the level only while Playing.
        if (obj.GetComponent<BounusMove>() != null)
        {
            Destroy(obj);
        }
        else if (obj.tag == "Ball" && CurrentGameState == GameState.Playing)
        {
            Lose();
        }
    }

    public void RestBallPaddle()
    {
        _ball.StopBall();
        // Parents the ball to the paddle, then restores the local offset recorded in Start, so the
        // ball rides the paddle again.
        _ball.transform.SetParent(_paddle.transform);
        _ball.transform.localPosition = _ballStart;
        CurrentGameState = GameState.NONE;
    }
}
