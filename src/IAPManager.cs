/*
 * Tracks the player's gold and three boosters (Fireball, Paddle, Limit), all stored in
 * PlayerPrefs, and shows each owned booster by activating the first child of its button object.
 * Init reads the stored gold and restores those markers; it runs from Start only when _initOnStart
 * is set, otherwise someone else must call it. Each booster method is a toggle: the first press
 * checks stored gold, sets the flag to 1 and charges through UpdateGold, and a second press clears
 * the flag and refunds the same amount. If gold is short, the IAP store panel opens instead. Buy
 * forwards a price string to a UnityIAP gold purchase.
 */
using UnityEngine;

public class IAPManager : MonoBehaviour
{
    [SerializeField] private GameObject _IapStore;
    [SerializeField] private GameObject fireballBoost, paddleBoost,movesBoost;
    /// <summary>
    /// Cached copy of the stored gold, changed only by Init and UpdateGold; the affordability
    /// checks read PlayerPrefs directly rather than this field.
    /// </summary>
    private int _gold;
    [SerializeField] private bool _initOnStart;


    void Start()
    {   
        if(_initOnStart)
            Init();
    }

    public void Init()
    {
       _gold = PlayerPrefs.GetInt("Gold");
        if (PlayerPrefs.GetInt("Fireball") == 1)
            fireballBoost.transform.GetChild(0).gameObject.SetActive(true);

        if (PlayerPrefs.GetInt("Paddle") == 1)
            paddleBoost.transform.GetChild(0).gameObject.SetActive(true);


        if (PlayerPrefs.GetInt("Limit") == 1)
            movesBoost.transform.GetChild(0).gameObject.SetActive(true);

    }
    public void OpenCloseIAP()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound();
        }
        // Opening the store hides the level map, and closing it shows the map again.
        if (_IapStore.active)
        {
            _IapStore.gameObject.SetActive(false);
            Map_Manager.Instance.ShowLevels(true);
        }
        else
        {
            _IapStore.gameObject.SetActive(true);
            Map_Manager.Instance.ShowLevels(false);
        }
    }

    public void Buy(string price)
    {
        // A string matching none of the five cases does nothing.
        switch (price)
        {
            case "12": UnityIAP.Instance.Buy12Gold();break;
            case "39":UnityIAP.Instance.Buy39Gold();break;
            case "125": UnityIAP.Instance.Buy125Gold(); break;
            case "250": UnityIAP.Instance.Buy250Gold(); break;
            case "720": UnityIAP.Instance.Buy720Gold(); break;
        }
    }

    public void BuyFireball(GameObject btn)
    {
        // Example: with 10 gold and the flag at 0, a press leaves 4 gold and the flag at 1, and a
        // second press refunds 6 gold, back to 10.
        if (PlayerPrefs.GetInt("Fireball") == 0)
        {
            if (PlayerPrefs.GetInt("Gold") >= 6)
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlayBuyBoost();
                }
                btn.transform.GetChild(0).gameObject.SetActive(true);
                PlayerPrefs.SetInt("Fireball", 1);
                UpdateGold(-6);
                if (CP_Manager.Instance != null)
                {
                    CP_Manager.Instance.PostBoosterClick("Fireball");
                }
                print("Ball buy");
            }
            else
            {
                // This only shows the store panel and does not call ShowLevels(false) the way
                // OpenCloseIAP does.
                _IapStore.SetActive(true);
            }
        }
        else
        {
            btn.transform.GetChild(0).gameObject.SetActive(false);
            PlayerPrefs.SetInt("Fireball", 0);
            UpdateGold(6);
        }
    }

    public void BuyPaddle(GameObject btn)
    {

        // Same toggle as BuyFireball, but the Paddle booster costs 3 gold.
        if (PlayerPrefs.GetInt("Paddle") == 0)
        {
            if (PlayerPrefs.GetInt("Gold") >= 3)
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlayBuyBoost();
                }
                btn.transform.GetChild(0).gameObject.SetActive(true);
                PlayerPrefs.SetInt("Paddle", 1);
                UpdateGold(-3);
                if (CP_Manager.Instance != null)
                {
                    CP_Manager.Instance.PostBoosterClick("Paddle");
                }
            }
            else
            {
                _IapStore.SetActive(true);
            }
        }
        else
        {
            btn.transform.GetChild(0).gameObject.SetActive(false);
            PlayerPrefs.SetInt("Paddle", 0);
            UpdateGold(3);
        }
    }
    public void BuyLimits(GameObject btn)
    {
        // The Limit booster costs 6, and Init restores its marker on movesBoost from this same
        // key.
        if (PlayerPrefs.GetInt("Limit") == 0)
        {
            if (PlayerPrefs.GetInt("Gold") >= 6)
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlayBuyBoost();
                }
                btn.transform.GetChild(0).gameObject.SetActive(true);
                PlayerPrefs.SetInt("Limit", 1);
                UpdateGold(-6);
                if (CP_Manager.Instance != null)
                {
                    CP_Manager.Instance.PostBoosterClick("Limit");
                }
            }
            else
            {
                _IapStore.SetActive(true);
            }
        }
        else
        {
            btn.transform.GetChild(0).gameObject.SetActive(false);
            PlayerPrefs.SetInt("Limit", 0);
            UpdateGold(6);
        }
    }
    public void UpdateGold(int sum)
    {
        // A negative sum charges and a positive one refunds; a missing key reads as 0.
        PlayerPrefs.SetInt("Gold", PlayerPrefs.GetInt("Gold") + sum);
        _gold += sum;
    }
}
