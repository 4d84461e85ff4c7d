/*
 * Drives the in-game HUD and the end-of-level, pause, reward and rate-us panels. Init waits for
 * LevelsManager to be ready, then copies the level number, move limit and star targets. After
 * that, Update polls GameManager every frame to refresh the score, fill bar, stars and limit, and
 * to open the lose or win flow. The panel methods guard on the `active` flags of the other
 * canvases, so each panel opens once even though Update calls them repeatedly. Ad calls, sounds
 * and cross-promotion are skipped when their singleton is missing, except in ShowRewarded.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UiManager : MonoBehaviour
{
    [SerializeField] private Slider _sliderBar;
    [SerializeField] private Image _barFill;
    [SerializeField] private TextMeshProUGUI _level;
    [SerializeField] private TextMeshProUGUI _limit;
    [SerializeField] private TextMeshProUGUI _score;
    [SerializeField] private TextMeshProUGUI _target;
    [SerializeField] private Text _levelTextLose;
    [SerializeField] private Image _barImage;
    [SerializeField] private Image _star1, _star2, _star3;
    [SerializeField] private GameObject _winCanvas, _loseCanvas, _pauseCanvas, _rewardCanvas, _iapStore, _rateUsCanvas; 
    [SerializeField] private Image _winStar1, _winStar2, _winStar3;
    [SerializeField] private Text _winScore, _loseScore, _loseTarget, _loseBricks;
    [SerializeField] private Button _rewardButton, _againButton;
    [SerializeField] private GameObject _rewardSuccsess, _rewardUnSuccsess;
    //PARTICLES
    [SerializeField] private ParticleSystem scoreParticles;
    [SerializeField] private ParticleSystem movesParticles;
    /// <summary>
    /// Score thresholds copied from LevelsManager in Init and read by the HUD stars, the win
    /// count-up and the lose panel's target text.
    /// </summary>
    int _targetstar1, _targetstar2, _targetstar3;
    /// <summary>
    /// _watchRewarded becomes true after one rewarded continue and then makes AgainLevel reload the
    /// scene. _showedRateUs lets GameWin go straight to the win popup.
    /// </summary>
    bool _watchRewarded, _showedRateUs;

    [SerializeField] private Sprite _soundOn, _soundOff, _musicOn, _musicOff;
    [SerializeField] private Button _soundButton, _musicButton;

    private void Awake()
    {
        if (AdsManager.Instance != null)
            AdsManager.Instance.HideBanner();

        if (CP_Manager.Instance != null)
            CP_Manager.Instance.CloseCrosspromotion();
    }

    private void Start()
    {
        StartCoroutine(Init(0.0f));
        // A stored value of 0 (also the default when the key is missing) shows the "on" sprite;
        // any other value shows "off".
        if(PlayerPrefs.GetInt("SoundOn")==0)
        {
            _soundButton.image.sprite = _soundOn;
        }else
        {
            _soundButton.image.sprite = _soundOff;
        }

        if (PlayerPrefs.GetInt("MusicOn") == 0)
        {
            _musicButton.image.sprite = _musicOn;
        }
        else
        {
            _musicButton.image.sprite = _musicOff;
        }

        if(PlayerPrefs.GetInt("rateus")==1)
        {
            _showedRateUs = true;
        }
    }

    private IEnumerator Init(float waitTime)
    {
        // Polls once per frame until LevelsManager reports ready, so the values read below are
        // filled in before they are copied.
        while (!LevelsManager.Instance.isReady)
        {
            yield return null;
        }

        _level.text = LevelsManager.Instance.LevelNumber.ToString();
        // A level number of 0 falls back to the saved CurrentLevel for the label.
        if (_level.text.Equals("0"))
            _level.text = PlayerPrefs.GetInt("CurrentLevel").ToString();

        _limit.text = LevelsManager.Instance.LimitLevel.ToString();

        _targetstar1 = LevelsManager.Instance.TargetStar1;
        _targetstar2 = LevelsManager.Instance.TargetStar2;
        _targetstar3 = LevelsManager.Instance.TargetStar3;
        // The fill bar is scaled to the third-star target, so reaching it fills the bar
        // completely.
        _sliderBar.maxValue = _targetstar3;
        print(_targetstar1 + " , " + _targetstar2 + " , " + _targetstar3);

        if (AdsManager.Instance)
            AdsManager.Instance.Result = false;
    }

    // Update is called once per frame
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) ShowPause();
        // These states stay set for many frames, so GameOver and GameWin run every frame and rely
        // on their own canvas checks to open a panel only once.
        if (GameManager.Instance.CurrentGameState == GameManager.GameState.Lose)
        {
            GameOver();
        }

        if (GameManager.Instance.CurrentGameState == GameManager.GameState.Won)
        {
            GameWin();
        }

        if(LevelsManager.Instance.LimitLevel >= 0)
        {
            // The bump animation plays only while 0 to 5 moves remain and only on the frame the
            // value changes, found by comparing it with the label text before that text is
            // overwritten.
            if (LevelsManager.Instance.LimitLevel <= 5)
            {
                if(_limit.text != LevelsManager.Instance.LimitLevel.ToString())
                {
                    AnimationToLimit();
                }
            }
            _limit.text = LevelsManager.Instance.LimitLevel.ToString();
        }
            

        var Score = GameManager.Instance.Score;
        _score.text = Score.ToString();
        // For example, a score of 150 with a third-star target of 300 gives 0.5; scores above the
        // target clamp to a full bar.
        _barFill.fillAmount = Mathf.Clamp(Score / _sliderBar.maxValue, 0f, 1f);
        CheckTargetStars(Score);
    }

    public void OnBricksChange(int bricksTotal, int bricksCurrent)
    {
        // Shows cleared over total, e.g. 40 bricks with 15 left reads "25/40".
        _target.text = $"{bricksTotal - bricksCurrent}/{bricksTotal}";
    }

    private void CheckTargetStars(int scoreGame)
    {
        // A zero score lights nothing, even when a target is 0.
        if (scoreGame == 0)
        {
            return;
        }

        // The nesting means star 2 lights only if star 1's target is met, and star 3 only if both
        // are. Stars are only switched on here, never off.
        if (scoreGame >= _targetstar1)
        {
            _star1.gameObject.SetActive(true);

            if (scoreGame >= _targetstar2)
            {
                _star2.gameObject.SetActive(true);
                if (scoreGame >= _targetstar3)
                {
                    _star3.gameObject.SetActive(true);
                }
            }
        }
    }

    private void GameOver()
    {
        // Stays silent while the reward panel, the store or the lose panel itself is showing,
        // which keeps the per-frame calls from reopening it.
        if(_rewardCanvas.active==false && _loseCanvas.active == false && _iapStore.active == false)
        {
            _loseCanvas.gameObject.SetActive(true);
            _loseCanvas.gameObject.GetComponent<Animator>().SetBool("playCanvas", true);
            _levelTextLose.text = _level.text;
            _loseScore.text = GameManager.Instance.Score.ToString();
            // The lose panel shows the first-star target as the goal that was missed.
            _loseTarget.text = _targetstar1.ToString();
            _loseBricks.text = GameManager.Instance.bricksNumber.ToString() + "/" + GameManager.Instance.startBricks.ToString();
            Invoke("ShowBanner", .3f);

            // The first matching tier sets the ad chance. With Random.RandomRange(0, 10) returning
            // 0 to 9, a threshold of 2 gives 7 in 10, 3 gives 6 in 10, and 5 gives 4 in 10. With
            // no match, no interstitial is tried.
            if (PlayerPrefs.GetInt("20") > 1 && GameManager.Instance.TimeGameplay >= 8)
            {
                StartCoroutine(ShowAdDelay(0.5f, 2));

            }
            else if (PlayerPrefs.GetInt("6") > 1 && GameManager.Instance.TimeGameplay >= 6)
            {
                StartCoroutine(ShowAdDelay(0.5f, 3));

            }
            else if (GameManager.Instance.TimeGameplay >= 12)
            {
                StartCoroutine(ShowAdDelay(0.5f, 5));
            }

            if (AdsManager.Instance != null)
            {
                // After one rewarded continue has been used, the reward button is no longer
                // refreshed here.
                if(_watchRewarded == false)
                {
                    _rewardButton.gameObject.SetActive(AdsManager.Instance.IsAdReady());
                }
            }

            if (CP_Manager.Instance != null)
                CP_Manager.Instance.PostLevelFailed();
        }
    }

    public void CloseRateUs()
    {
        // Once this is set, the next Update frame in the Won state calls GameWin, which then opens
        // the win popup.
        _showedRateUs = true;
        _rateUsCanvas.SetActive(false);
        
    }
    private void GameWin()
    {
        // On these level numbers the rate-us panel is shown first, unless it was already shown or
        // closed, and the win popup waits until CloseRateUs sets the flag.
        if(LevelsManager.Instance.LevelNumber==6 || LevelsManager.Instance.LevelNumber == 26 || LevelsManager.Instance.LevelNumber == 51 || LevelsManager.Instance.LevelNumber == 84 || LevelsManager.Instance.LevelNumber == 137)	
        {
            if(_showedRateUs == false)
            {
                if (_rateUsCanvas.active == false)
                {
                    _rateUsCanvas.gameObject.SetActive(true);
                    _rateUsCanvas.gameObject.GetComponent<Animator>().SetBool("playCanvas", true);
                }
            }
            else
            {
                ShowWinPopup();
            }
        }
        else
        {
            ShowWinPopup();
        }
        
    }

    private void ShowWinPopup()
    {
        // Checking the canvas makes this one-shot, so the count-up coroutine and the level post
        // start only once.
        if (_winCanvas.gameObject.active == false)
        {
            _winCanvas.gameObject.SetActive(true);
            _winCanvas.gameObject.GetComponent<Animator>().SetBool("playCanvas", true);
            StartCoroutine(ScoreRun(0.02f));

            if (CP_Manager.Instance != null)
                CP_Manager.Instance.PostLevel(LevelsManager.Instance.LevelNumber);
        }
    }

    private IEnumerator ScoreRun(float time)
    {
        _winScore.text = "0";

        // The banner appears 0.35 s into the popup, and the interstitial roll happens 0.15 s after
        // that.
        yield return new WaitForSeconds(.35f);
        ShowBanner();
        yield return new WaitForSeconds(.15f);

        if (PlayerPrefs.GetInt("20") > 1)
        {
            // A threshold of -1 always passes, since every roll from 0 to 9 is greater, so an
            // interstitial is requested every time on this branch.
            StartCoroutine(ShowAdDelay(0f, -1));

        }
        else
        {
            // Otherwise an interstitial is requested only on even-numbered levels.
            if (LevelsManager.Instance.LevelNumber % 2 == 0) 
            {
                StartCoroutine(ShowAdDelay(0f, -1));
            }
        }

        yield return new WaitForSeconds(.3f);

        // The step is 4% of the score, at least 1, so the count takes about 25 ticks. For example,
        // a score of 250 gives a step of 10 and counts 0, 10, … 250, while a score of 10 gives
        // floor(0.4) = 0, raised to 1.
        int step = Mathf.Max(1, Mathf.FloorToInt(GameManager.Instance.Score * 0.04f));

        bool star1Sound = false;
        bool star2Sound = false;
        bool star3Sound = false;

        for (int i = 0; i <= GameManager.Instance.Score; i += step)
        {
            yield return new WaitForSeconds(time);
            _winScore.text = i.ToString();

            // Each flag makes its star appear and its sound play only once, on the first tick that
            // reaches the target.
            if (i >= _targetstar1 && !star1Sound)
            {
                star1Sound = true;
                _winStar1.gameObject.SetActive(true);
                if (SoundManager.Instance != null)
                    SoundManager.Instance.PlayStar1();
            }

            if (i >= _targetstar2 && !star2Sound)
            {
                star2Sound = true;
                _winStar2.gameObject.SetActive(true);
                if (SoundManager.Instance != null)
                    SoundManager.Instance.PlayStar2();
            }

            if (i >= _targetstar3 && !star3Sound)
            {
                star3Sound = true;
                _winStar3.gameObject.SetActive(true);
                if (SoundManager.Instance != null)
                    SoundManager.Instance.PlayStar3();
            }
        }

        // The loop can stop below the real score: 255 with a step of 10 ends at 250, so the exact
        // value is written here.
        _winScore.text = GameManager.Instance.Score.ToString();
    }

    /// <summary>
    /// All four tags share the same shape: the object tweens toward a HUD label over 0.8 s, and at
    /// the same time scales to 1.5× over 0.4 s and then to half size over 0.35 s. When the move
    /// finishes, the object is destroyed and feedback plays.
    /// </summary>
    public void CollectBonus(GameObject bonus)//bonus.tag support the death of each bonus and target gameobject to animate
    {
        Vector3 scale = bonus.transform.localScale;
        switch (bonus.tag)
        {
            case "Bomb":
                bonus.transform.DOLocalMove(_score.transform.position, .8f).OnComplete(() =>
                {
                    Destroy(bonus);
                    if (SoundManager.Instance != null)
                        SoundManager.Instance.BonusSound();

                    if (scoreParticles != null)
                        scoreParticles.Play();
                });
                bonus.transform.DOScale(scale * 1.5f, .4f).OnComplete(() => { bonus.transform.DOScale(scale / 2, .35f); });
                break;
            case "Star":
                bonus.transform.DOLocalMove(_score.transform.position, .8f).OnComplete(() =>
                {
                    Destroy(bonus);
                    if (SoundManager.Instance != null)
                        SoundManager.Instance.BonusSound();

                    if (scoreParticles != null)
                        scoreParticles.Play();
                });
                bonus.transform.DOScale(scale * 1.5f, .4f).OnComplete(() => { bonus.transform.DOScale(scale / 2, .35f); });
                break;
            case "SuperStar":
                bonus.transform.DOLocalMove(_score.transform.position, .8f).OnComplete(() =>
                {
                    Destroy(bonus);
                    if (SoundManager.Instance != null)
                        SoundManager.Instance.BonusSound();

                    if (scoreParticles != null)
                        scoreParticles.Play();
                });
                bonus.transform.DOScale(scale * 1.5f, .4f).OnComplete(() => { bonus.transform.DOScale(scale / 2, .35f); });
                break;
            case "Live":
                bonus.transform.DOLocalMove(_limit.transform.position, .8f).OnComplete(() =>
                {
                    // A "Live" bonus adds 5 moves only when its tween finishes, so the limit
                    // changes 0.8 s after collection.
                    LevelsManager.Instance.LimitLevel += 5;
                    AnimationToLimit();
                    Destroy(bonus);
                    if (SoundManager.Instance != null)
                        SoundManager.Instance.BonusSound();

                    if (movesParticles != null)
                        movesParticles.Play();
                });
                bonus.transform.DOScale(scale * 1.5f, .4f).OnComplete(() => { bonus.transform.DOScale(scale / 2, .35f); });
                break;
        }
    }

    void ShowBanner()
    {
        if (AdsManager.Instance != null)
            AdsManager.Instance.ShowBanner();
    }
    void AnimationToLimit()//make 2 scale aniamtion
    {
        // The label grows to 1.2× over 0.4 s and then returns to 1× over 0.25 s.
        _limit.transform.DOScale(1.2f, .4f).SetEase(Ease.OutQuad).OnComplete(() => { _limit.transform.DOScale(1, .25f).SetEase(Ease.InQuad); });
        
    }

    //Switch button for continue in game
    public void ShowPause()
    {
        // Pause is ignored while the reward, lose or win panel is open.
        if (_rewardCanvas.active || _loseCanvas.active || _winCanvas.active)
            return;

        if (GameManager.Instance.CurrentGameState == GameManager.GameState.Playing)
        {
            if (_pauseCanvas.gameObject.active == false)
            {
                if (SoundManager.Instance != null)
                    SoundManager.Instance.PlaySound();

                _pauseCanvas.gameObject.SetActive(true);
                _pauseCanvas.gameObject.GetComponent<Animator>().SetBool("playCanvas", true);
                // Setting Pause moves the game out of Playing, which ContinueGame reverses.
                GameManager.Instance.CurrentGameState = GameManager.GameState.Pause;
            }
            else
            {
                _pauseCanvas.gameObject.SetActive(false);
                GameManager.Instance.CurrentGameState = GameManager.GameState.Playing;

                if (SoundManager.Instance != null)
                    SoundManager.Instance.PlaySound();
            }
        }
    }

    public void ShowRewarded()
    {
        // Both buttons are locked during the ad. The again button is unlocked after 2 s by
        // ChangeAgainButton, or earlier by RewardCallback.
        _rewardButton.interactable = _againButton.interactable = false;
        Invoke("ChangeAgainButton", 2f);

        AdsManager.Instance.ShowRewardedVideo(RewardCallback);
    }
    void ChangeAgainButton()
    {
        _againButton.interactable = true;
    }

    public void RewardCallback(bool result)
    {
        if (AdsManager.Instance != null)
            AdsManager.Instance.HideBanner();

        // Logs the current level as an analytics event on every callback, before the early-return
        // check below.
        UnityEngine.Analytics.Analytics.CustomEvent("reward_continue", new System.Collections.Generic.Dictionary<string, object>
        {{"Level", LevelsManager.Instance.LevelNumber }});

        _againButton.interactable = true;

        // Acts only while the game is still lost and the reward panel is not yet open; it replaces
        // the lose panel with the success or failure view picked by result.
        if (_rewardCanvas.active || GameManager.Instance.CurrentGameState != GameManager.GameState.Lose)
            return;

        _loseCanvas.SetActive(false);

        _rewardCanvas.SetActive(true);

        if (result)
        {
            _rewardSuccsess.SetActive(true);
            _rewardUnSuccsess.SetActive(false);
        }
        else
        {
            _rewardSuccsess.SetActive(false);
            _rewardUnSuccsess.SetActive(true);
        }
    }

    public void ContinueGame()
    {
        if (SoundManager.Instance != null)
            SoundManager.Instance.PlaySound();

        _pauseCanvas.gameObject.SetActive(false);

        GameManager.Instance.CurrentGameState = GameManager.GameState.Playing;
    }
    public void SoundClick()
    {
        if (SoundManager.Instance)
        {
            if (SoundManager.Instance.SoundOnOff())
            {
                _soundButton.image.sprite = _soundOn;
            }
            else
            {
                _soundButton.image.sprite = _soundOff;
            }
        }
    }

    public void RetryLevel()
    {
        int minusLevel = PlayerPrefs.GetInt("CurrentLevel");

        minusLevel--;

        // The decrement is saved only if it stays at 1 or more. For example, 5 is stored as 4,
        // while 1 would become 0 and is left unchanged; the scene then reloads through AgainLevel.
        if (minusLevel >= 1)
        {
            PlayerPrefs.SetInt("CurrentLevel", minusLevel);
        }

        AgainLevel();

    }

    public void MusicClick()
    {
        if (SoundManager.Instance)
        {
            if (SoundManager.Instance.MusicOnOff())
            {
                _musicButton.image.sprite = _musicOn;
            }
            else
            {
                _musicButton.image.sprite = _musicOff;
            }
        }
    }

    private IEnumerator ShowAdDelay(float delay, int random)
    {
        yield return new WaitForSeconds(delay);
        if (Random.RandomRange(0, 10) > random)
        {
            if (AdsManager.Instance != null)
                AdsManager.Instance.ShowInterstitial();
        }
    }

    public void AgainLevel()
    {
        if (_rewardCanvas.active)
        {
            _rewardCanvas.SetActive(false);
        }

        // The scene is reloaded when there is no ads manager, when its Result is false, or when a
        // continue was already used.
        if (AdsManager.Instance==null || AdsManager.Instance.Result==false || _watchRewarded)
        {
            if (SoundManager.Instance != null)
                SoundManager.Instance.PlaySound();


            Application.LoadLevel("Game");
        }
        else
        {
            GameManager.Instance.RestBallPaddle();
            // A negative limit is raised to 0 before 3 moves are added, so the player resumes with
            // at least 3 moves.
            if (LevelsManager.Instance.LimitLevel < 0)
                LevelsManager.Instance.LimitLevel = 0;
            LevelsManager.Instance.LimitLevel += 3;
            // Clearing Result and setting _watchRewarded means a later call reloads the scene
            // instead of continuing again.
            AdsManager.Instance.Result = false;
            _watchRewarded = true;

            if (_loseCanvas.active)
            {
                _loseCanvas.SetActive(false);
            }
        }
    }



    public void NextLevel()
    {
        if (SoundManager.Instance != null)
            SoundManager.Instance.PlaySound();


        // Both buttons load a scene by name; NextLevel reloads "Game" and GoMap loads "Map".
        Application.LoadLevel("Game");
    }

    public void GoMap()
    {
        if (SoundManager.Instance != null)
            SoundManager.Instance.PlaySound();


        Application.LoadLevel("Map");
    }
}
