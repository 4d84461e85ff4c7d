/*
 * Drives the level-select map: on start it numbers the placed level buttons, clones them upward in
 * stacked copies until maxLevel levels exist, and bounces the furthest reached level into view.
 * Progress lives in PlayerPrefs, where CurrentLevel and LastLevel track position, a key equal to a
 * level number holds its star state, TargetLevel plus a number holds its target, and Gold is shown
 * each frame. Clicking a level fills the play panel from those keys and stores CurrentLevel, which
 * PlayGame saves again before loading the Game scene. The other handlers toggle panels, sound and
 * music and slide the level list.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class Map_Manager : MonoBehaviour {

	/// <summary>
	/// Assigned by the first instance to reach Start; a later instance returns before any setup.
	/// </summary>
	public static Map_Manager Instance { get; set; }
    public Button[] LevelsButtons;

    public Sprite star, starempty, lockLevel, levelUnlock, levelCurrent;
    public Text targetScore;
    public Text levelText;
    public Image star1, star2, star3;
    public GameObject playPanel;
    public GameObject settings;
    public GameObject allLevels;
    [SerializeField] private GameObject _rateUsButton;
    int currentLevel;
    public Text Gold;

    /// <summary>
    /// Start counts this down to zero as buttons are numbered and copied, so it no longer holds the
    /// total afterwards.
    /// </summary>
    [SerializeField] int maxLevel;
    int DuplicateTimes;
    /// <summary>
    /// Vertical world offset between one copy of the button layout and the next.
    /// </summary>
    public float DistanceBetweenBtn;

    [SerializeField] private Sprite _soundOn,_soundOff,_musicOn,_musicOff;
    [SerializeField] private Button _soundButton,_musicButton;
    // Use this for initialization
    void Start () {
        
        if (Instance != null) return;
        Instance = this;
        
        if (PlayerPrefs.GetInt("6") > 0)
        {
            _rateUsButton.SetActive(true);
        }
        else
        {
            _rateUsButton.SetActive(false);
        }

        // LastLevel is raised to CurrentLevel when behind, so it ends up as the higher of the two.
        int current = PlayerPrefs.GetInt("CurrentLevel");
        int last = PlayerPrefs.GetInt("LastLevel");

       

        if (current > last)
        {
            PlayerPrefs.SetInt("LastLevel", current);
            last = current;
           
        }

     
        
        // No saved progress counts as level 1 for the highlight.
        if (last == 0) last = 1;
        // Number of button layouts needed: 45 levels with 20 buttons gives 45/20+1 = 3.
        DuplicateTimes = maxLevel / LevelsButtons.Length +1;
     
        Debug.Log( "Max Level = " + maxLevel + "  DuplicateMap = " + DuplicateTimes);
        // Level 1's state is set to 1 and its target to 30 when they are unset.
        if (PlayerPrefs.GetInt("1") == 0)
            PlayerPrefs.SetInt("1", 1);

        if (PlayerPrefs.GetInt("TargetLevel1") == 0)
            PlayerPrefs.SetInt("TargetLevel1", 30);

        List<GameObject> levels = new List<GameObject>();
        // The placed buttons get levels 1 to N in array order.
        for (int i = 0; i < LevelsButtons.Length; i++)
        {
            LevelsButtons[i].GetComponent<Level>().SetLevel(i+1);
            levels.Add(LevelsButtons[i].gameObject);
            maxLevel--;
        }
        
        // Copies continue numbering from N+1; with 45 levels and 20 buttons the second layout gets
        // 21 to 40, and the third stops after 45 once maxLevel reaches zero.
        int k = LevelsButtons.Length+1 ;
        for (int i = 1; i < DuplicateTimes; i++)
        {
            if (maxLevel < 1) break;
            for (int j = 0; j < LevelsButtons.Length; j++)
            {
                if (maxLevel < 1) break;
                
                Vector3 position = LevelsButtons[j].transform.position;
                position.y += DistanceBetweenBtn * i;
                GameObject copy = Instantiate(LevelsButtons[j].gameObject, position, Quaternion.identity);
                copy.GetComponent<Level>().SetLevel(k++);
                copy.transform.SetParent(allLevels.gameObject.transform);
                copy.transform.localScale = LevelsButtons[j].transform.localScale;
                levels.Add(copy);
                maxLevel--;

            }
        }

        // levels holds buttons in level order, so index last-1 is the furthest reached level; last
        // must not exceed the number of buttons created.
        levels[last-1].GetComponent<Image>().sprite = levelCurrent;
        Vector3 size = levels[last - 1].transform.localScale;
        levels[last-1].transform.DOScale(0, 0);
        levels[last-1].transform.DOScale(size, 1.2f).SetEase(Ease.OutBounce);

        // A stored 0 shows the on sprite, so unset prefs show sound and music as on.
        if(PlayerPrefs.GetInt("SoundOn")==0)
        {
            _soundButton.image.sprite = _soundOn;
        }
        else 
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
        
        if(AdsManager.Instance != null)
            AdsManager.Instance.HideBanner();
    }

    /// <summary>
    /// Slides the level list to x 0 to show it or to x 280 to move it aside, over 0.4 seconds.
    /// </summary>
    public void ShowLevels(bool state)
    {
        if(state) allLevels.transform.DOMoveX(0, 0.4f);
        else allLevels.transform.DOMoveX(280, 0.4f);
    }

    public int GetMaxLevel()
    {
        TextAsset[] itemStates = Resources.LoadAll<TextAsset>("Levels/");
        return itemStates.Length;
    }

    public Sprite GetLockSprite()
    {
        return lockLevel;
    }

    public Sprite GetCurrentLevelSprite()
    {
        return levelCurrent;
    }

    public void OnClickLevels(GameObject level)
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound();
        }
        currentLevel = level.GetComponent<Level>().LevelNumber;
        playPanel.gameObject.SetActive(true);
        ShowLevels(false);
        playPanel.GetComponent<Animator>().SetBool("playCanvas", true);
        levelText.text = currentLevel.ToString();
        targetScore.text = PlayerPrefs.GetInt("TargetLevel" + currentLevel.ToString()).ToString();

        // Stored states 1 to 4 show 0 to 3 stars; any other value, including an unset 0, leaves
        // the stars as they were last shown.
        int state = PlayerPrefs.GetInt(currentLevel.ToString());

        if (state == 2)
        {
            star1.gameObject.SetActive(true);
            star2.gameObject.SetActive(false);
            star3.gameObject.SetActive(false);
        }
        if (state == 3)
        {
            star1.gameObject.SetActive(true);
            star2.gameObject.SetActive(true);
            star3.gameObject.SetActive(false);
        }
        if (state == 4)
        {
            star1.gameObject.SetActive(true);
            star2.gameObject.SetActive(true);
            star3.gameObject.SetActive(true);
        }
        if (state == 1)
        {
            star1.gameObject.SetActive(false);
            star2.gameObject.SetActive(false);
            star3.gameObject.SetActive(false);
        }

        PlayerPrefs.SetInt("CurrentLevel", currentLevel);

    }

    void Update()
    {
        // Polled each frame so gold changed elsewhere appears without an event.
        Gold.text = PlayerPrefs.GetInt("Gold").ToString();
    }

    public void ClosePlay()
    {
        playPanel.gameObject.SetActive(false);
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound();
        }
        ShowLevels(true);
    }

    public void ShowCloseSettings()
    {
        
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound();
        }
        // Settings and the level list move in opposite directions, so only one is shown.
        if (settings.gameObject.active)
        {   
            settings.gameObject.SetActive(false);
            ShowLevels(true);
        }
        else
        {
            settings.gameObject.SetActive(true);
            ShowLevels(false);
        }
    }

    public void SoundClick()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound();
        }

        if (SoundManager.Instance)
        {
            // The sprite follows the state returned by the toggle; true shows the on sprite.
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

    public void MusicClick()
    {
        if(SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound();
        }
        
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

    public void GoToStart()
    {
        Application.LoadLevel("Start");
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound();
        }
    }

    public void PlayGame()
    {
        // The map camera height and chosen level are saved before switching scenes.
        PlayerPrefs.SetFloat("Camera", Camera.main.transform.position.y);
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound();
        }
       
        PlayerPrefs.SetInt("CurrentLevel", currentLevel);
        
        Application.LoadLevel("Game");
    }

    public void RateUs()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound();
        }
        // The store page for this app's identifier opens only on Android or in the Windows editor,
        // but the analytics event is sent on every platform, tagged with LastLevel.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);

        Analytics.CustomEvent("rate_us_map", new Dictionary<string, object>
         {
           { "Level", "Level_"+PlayerPrefs.GetInt("LastLevel") },  
         });
    }
}
