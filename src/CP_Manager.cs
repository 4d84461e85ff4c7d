/*
 * Tracks player progress in a Firebase Realtime Database and shows a cross-promotion panel for
 * another app. Start counts the launch and then initializes Firebase, which starts both an
 * anonymous sign-in and the promotion fetch. Once sign-in completes, the player id is stored, and
 * the Post methods write under Users/<id> in the branch node. The promotion fetch picks one listed
 * app and downloads its image. Loadfromweb then decides whether the panel appears in the Map
 * scene. PlayerPrefs keys named after an app's link record which promotions the player has already
 * clicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Firebase.Database;
using Firebase;
using Firebase.Analytics;
using Firebase.Unity.Editor;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Firebase.Auth;
using Firebase.Extensions;

public class CP_Manager : MonoBehaviour
{  
    public static CP_Manager Instance;
    private Scene currentScene;

    DatabaseReference _reference;
    DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
    [SerializeField]
    private string _urlFirebase = "https://promo-database.example/"; 
    [SerializeField]
    private string _branceName = "Retro";

    private double _timeStamp;

    public int RandomShow;

    public string ImageUrl;
    public string LinkApp;
    private int _clicksCp;

    private Texture2D texture;

    public static WWW Www;

    [SerializeField]
    private GameObject _panelCp;
    [SerializeField]
    private Button _interstitial;
    [SerializeField]
    private Button _exitInterstitial;
    public bool ReadyToCP = true;
    private bool _cpOpened;

    private string _playerId;

    /// <summary>
    /// Keeps a single instance that survives scene loads, so the Map scene check in Loadfromweb can
    /// run after the Start scene is left. Any later copy is destroyed before it can register
    /// listeners.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        Instance = this;
        RandomShow = -2;
    }

    void Start()
    {
        // GetInt returns 0 for an absent key, so the first launch stores 1. PostCountReOpen sends
        // this counter after sign-in.
        PlayerPrefs.SetInt("OpenApp", PlayerPrefs.GetInt("OpenApp") + 1);
        InitializeFirebase();

        _interstitial.onClick.AddListener(ClickOnCrossPromotion);
        _exitInterstitial.onClick.AddListener(CloseCrosspromotion);
    }

    public void InitializeFirebase()
    {   
        FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, _urlFirebase);
        // Every database path used below is relative to this branch child, so writes from
        // different branches stay apart.
        _reference = FirebaseDatabase.DefaultInstance.RootReference.Child(_branceName);
        GetIdAnonymous();
        
        GetCrosspromotion();
    }
    /// <summary>
    /// Each Post method returns early while _playerId is empty, so nothing is written under Users
    /// until this sign-in succeeds and sets the id.
    /// </summary>
    void GetIdAnonymous()
    {
        FirebaseAuth auth = FirebaseAuth.DefaultInstance;

        auth.SignInAnonymouslyAsync().ContinueWithOnMainThread(task => {
            if (!task.IsFaulted && !task.IsCanceled)
            {
                PlayerPrefs.SetString("PlayerId", auth.CurrentUser.UserId);
                _playerId = auth.CurrentUser.UserId;
                Debug.Log("Player ID = " + _playerId);

                PostCountReOpen();
                PostAppVersion();
                PostLastDate();
                Invoke("PostCountReOpen", 1f);
            }
        });
    }

    private void PostStateCoins()
    {
        if (string.IsNullOrEmpty(_playerId))
            return;

        _reference.Child("Users").Child(_playerId).Child("Gold").SetValueAsync(PlayerPrefs.GetInt("Gold")).ContinueWith(task => {
            if (!task.IsCompleted)
            {
                Debug.Log("PostDataUser FAILED");
            }
        });
    }
    public void PostLevel(int currentLevel)
    {
        if (string.IsNullOrEmpty(_playerId))
            return;

        PlayerPrefs.SetInt("CountFailed", 0);

        // Writes the LastLevel value read from PlayerPrefs and resets the failure counter used by
        // PostLevelFailed.
        _reference.Child("Users").Child(_playerId).Child("Level").SetValueAsync(PlayerPrefs.GetInt("LastLevel")).ContinueWith(task => {
            if (!task.IsCompleted)
            {
                Debug.Log("PostDataUser FAILED");
            }
        });
    }
    /// <summary>
    /// Counts failures since the last PostLevel reset. It only reports them when the current level
    /// is the newest one reached. For example, with CountFailed 2 and both levels 5, it stores 3
    /// and writes level_5 = 3 under Level Failed.
    /// </summary>
    public void PostLevelFailed()
    {
        if (string.IsNullOrEmpty(_playerId))
            return;

        int count = PlayerPrefs.GetInt("CountFailed");
        int current = PlayerPrefs.GetInt("CurrentLevel");
        int last = PlayerPrefs.GetInt("LastLevel");

        PlayerPrefs.SetInt("CountFailed", ++count);
        Debug.Log("PostLevelFailed " +count);
        if (current == last)
        {
            _reference.Child("Users").Child(_playerId).Child("Level Failed").Child("level_" + last).SetValueAsync(count).ContinueWith(task =>
            {
                if (!task.IsCompleted)
                {
                    Debug.Log("PostDataUser FAILED");
                }
            });
        }
    }
    public void PostLastDate()
    {
        if (string.IsNullOrEmpty(_playerId))
            return;

        _reference.Child("Users").Child(_playerId).Child("Last Play").SetValueAsync(DateTime.Now.ToString()).ContinueWith(task =>
        {
            if (!task.IsCompleted)
            {
                Debug.Log("PostDataUser FAILED");
            }
        });
    }
    public void PostAppVersion()
    {
        if (string.IsNullOrEmpty(_playerId))
            return;

        _reference.Child("Users").Child(_playerId).Child("App Version").SetValueAsync(Application.version).ContinueWith(task =>
        {
            if (!task.IsCompleted)
            {
                Debug.Log("PostDataUser FAILED");
            }
        });
    }
    public void PostCountReOpen()
    {
        if (string.IsNullOrEmpty(_playerId))
            return;

        Debug.Log("PostCountReOpen");
        _reference.Child("Users").Child(_playerId).Child("Open App").SetValueAsync(PlayerPrefs.GetInt("OpenApp")).ContinueWith(task =>
        {
            if (!task.IsCompleted)
            {
                Debug.Log("PostDataUser FAILED");
            }
        });
    }
    public void PostCountGotBonus(int bonusCount)
    {
        if (string.IsNullOrEmpty(_playerId))
            return;

        _reference.Child("Users").Child(_playerId).Child("Got Bonus").SetValueAsync(bonusCount).ContinueWith(task => {
            if (!task.IsCompleted)
            {
                Debug.Log("PostDataUser FAILED");
            }
        });
    }
    /// <summary>
    /// The booster name serves as both the PlayerPrefs key and the database child name. A booster
    /// used for the first time goes from 0 to 1.
    /// </summary>
    public void PostUseBooster(string booster)
    {
        if (string.IsNullOrEmpty(_playerId))
            return;

        int boost = PlayerPrefs.GetInt(booster) + 1;
        PlayerPrefs.SetInt(booster, boost);

        _reference.Child("Users").Child(_playerId).Child("Boosters").Child(booster).SetValueAsync(boost).ContinueWith(task => {
            if (!task.IsCompleted)
            {
                Debug.Log("PostDataUser FAILED");
            }
        });
    }

    /// <summary>
    /// Starts four independent reads that may finish in any order. Loadfromweb later reads
    /// RandomShow, which stays at -2 from Awake until its read completes.
    /// </summary>
    private void GetCrosspromotion()
    {
        _reference.Child("Downloads").GetValueAsync().ContinueWithOnMainThread(task => {
            if (!task.IsFaulted && !task.IsCanceled)
            {
                string downloads = task.Result.Value.ToString();
                int totalDownloads;
                // A value that does not parse leaves 0, so the count written becomes 1. For
                // example, "41" becomes 42.
                Int32.TryParse(downloads, out totalDownloads);
                totalDownloads += 1;
                Debug.Log("Downloads " + downloads);
                // IncreaseDownload sets newplayer only after a successful write, so each device
                // adds one download at most.
                if (PlayerPrefs.GetInt("newplayer") == 0)
                    IncreaseDownload(totalDownloads);
            }
        });

        _reference.Child("Showrandom").GetValueAsync().ContinueWith(task => {
            if (!task.IsFaulted && !task.IsCanceled)
            {
                Int32.TryParse(task.Result.Value.ToString(), out RandomShow);
                Debug.Log("Show random " + RandomShow);
            }
        });

        _reference.Child("Clickscp").GetValueAsync().ContinueWith(task => {
            if (!task.IsFaulted && !task.IsCanceled)
            {
                Int32.TryParse(task.Result.Value.ToString(), out _clicksCp);
                Debug.Log("Clicks cp " + _clicksCp);
            }
        });

        _reference.Child("Apps").GetValueAsync().ContinueWithOnMainThread(delegate (Task<DataSnapshot> task) {

            if (task.IsFaulted || task.IsCanceled)
            {
                ReadyToCP = false;
            }
            else
            {
                DataSnapshot data = task.Result;

                int countList =0;
                // Counts consecutive children "1" to "9" and stops at the first gap. For example,
                // children 1, 2 and 4 give countList 2.
                for (int i = 1; i < 10; i++)
                {
                    if (data.HasChild(i.ToString()))
                    {
                        countList++;
                    }
                    else
                    {
                        break;
                    }
                }
                if (countList > 0)
                {
                    int rand= countList;
                    // Makes up to 8 random picks. It keeps the first pick whose link has no
                    // PlayerPrefs key, meaning one not yet clicked. If every pick was already
                    // clicked, LinkApp holds the last pick and ImageUrl keeps its earlier value.
                    for (int i = 0; i < 8; i++)
                    {
                     rand = UnityEngine.Random.Range(1, countList + 1); 
                    LinkApp = data.Child(rand.ToString()).Child("Link").Value.ToString();

                        if (!PlayerPrefs.HasKey(LinkApp))
                        {
                            ImageUrl = data.Child(rand.ToString()).Child("Image").Value.ToString();                            
                            break;
                        }
                    }
                    
                }

                StartCoroutine(Loadfromweb(ImageUrl));
            }

        });
    }

    public void ShowCrosspromotion()
    {
        StartCoroutine(Loadfromweb(ImageUrl));
    }

    public void CloseCrosspromotion()
    {
        ReadyToCP = false;
        _panelCp.gameObject.SetActive(false);
    }

    public void IncreaseDailyBonus()
    {
    }

    private void IncreaseDownloadDay(DataSnapshot snapshot)
    {
        double.TryParse(snapshot.Child("Time").Value.ToString(), out _timeStamp);

        _reference.Child("Time").SetValueAsync(ServerValue.Timestamp).ContinueWith(task => {
            if (task.IsCompleted)
            {
                _reference.Child("Time").GetValueAsync().ContinueWith(task2 => {
                    if (task.IsCompleted)
                    {
                        DataSnapshot snapshot1 = task2.Result;

                        double t;
                        double.TryParse(snapshot1.Value.ToString(), out t);
                        t /= 1000;

                        _timeStamp /= 1000;

                        System.DateTime pastDate = new System.DateTime((long)_timeStamp);
                        System.DateTime currentDate = new System.DateTime((long)t);
                    }
                });
            }
        });
    }

    private void IncreaseDownload(int totalDownloads)
    {      
        _reference.Child("Downloads").SetValueAsync(totalDownloads).ContinueWithOnMainThread(task => {
            if (!task.IsFaulted && !task.IsCanceled)
            {
                PlayerPrefs.SetInt("newplayer", 1);
            }
        });;
    }

    private void AppOpen()
    {
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventAppOpen);
    }

    public void PostCurrentLevel()
    {
        int level = PlayerPrefs.GetInt("CurrentLevel");
        if (level == 0)
            return;

        FirebaseAnalytics.LogEvent("level_current", "level_id", level);
    }

    public void PostLevelUp()
    {
    }

    public void PostBoosterClick(string nameBoost)
    {
    }

    public void PostFailLevel()
    {
    }

    /// <summary>
    /// Polls the ImageUrl field, not the argument, for up to 20 × 0.1 s = 2 s before downloading.
    /// </summary>
    IEnumerator Loadfromweb(string url)
    {
        for (int i = 0; i < 20; i++)
        {
            if (string.IsNullOrEmpty(ImageUrl))
                yield return new WaitForSeconds(0.1f);
            else
                break;
        }
        
        Www = new WWW(ImageUrl);
        yield return Www;

        // A non-negative RandomShow gives a 1 in RandomShow chance. For example, 4 means
        // Range(0,4) must return 0. The value -3 shows the panel whenever NoAds is 0. Any other
        // value takes the else branch, which blocks later showings.
        if ((UnityEngine.Random.Range(0, RandomShow) == 0 && RandomShow > -1) || (RandomShow==-3 && PlayerPrefs.GetInt("NoAds")==0))
        {            
        // Waits for the Start scene to be left. The panel then appears only if the next active
        // scene is Map.
        while (SceneManager.GetActiveScene().name.Equals("Start"))
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (canOpenCp() && SceneManager.GetActiveScene().name.Equals("Map"))
        {
                    _cpOpened = true;
                _panelCp.gameObject.SetActive(true);
                // The sprite spans the whole downloaded texture, with its pivot at the bottom-left
                // corner.
                _interstitial.GetComponent<Image>().sprite = Sprite.Create(Www.texture, new Rect(0, 0, Www.texture.width, Www.texture.height), new Vector2(0, 0));
        }
        else
        {
            _panelCp.gameObject.SetActive(false);
            Debug.Log("Error Load");
        } 
    }
        else
        {
            _cpOpened = true;
            ReadyToCP = false;
        }

    }

    
    /// <summary>
    /// Allows the panel only when the image downloaded without error, the promoted link is not this
    /// app's own identifier, no panel was opened in this session, and the app has never been
    /// clicked.
    /// </summary>
    private bool canOpenCp()
    {
        if (string.IsNullOrEmpty(Www.error) && Application.identifier != LinkApp && !_cpOpened && !PlayerPrefs.HasKey(LinkApp))
        {
            return true;
        }
        return false;
    }

    public void ClickOnCrossPromotion()
    {
        ReadyToCP = false;
        _cpOpened = true;
        // LinkApp is used as the store package id. The PlayerPrefs key set below stops this app
        // from being picked or shown again on this device.
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + LinkApp);
        _panelCp.gameObject.SetActive(false);

        PlayerPrefs.SetString(LinkApp, string.Empty);

        IncreaseClicksCp(); 
    }

    /// <summary>
    /// Increments the Clickscp value read at startup and writes it back. For example, 10 becomes
    /// 11.
    /// </summary>
    private void IncreaseClicksCp()
    {
        _clicksCp++;
        _reference.Child("Clickscp").SetValueAsync(_clicksCp).ContinueWith(task => {

            });
    }
}
