/*
 * Runs a daily reward cycle whose progress is stored in PlayerPrefs. Start opens any newly
 * unlocked cycle, finds the first unclaimed day and reads the next claim time. LateUpdate then
 * checks every frame and shows either a countdown or a ready message, and enables the video button
 * when the bonus is ready. When the claim time has passed, the panel may open once by itself. A
 * successful rewarded video pays gold, moves the next claim 24 hours ahead, marks the day used and
 * selects the next day. After the last day is used, the button stays locked until level milestones
 * open a new cycle.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
public class DailyBonus : MonoBehaviour
{
    [SerializeField]
    private GameObject _dailyBonus;
    [SerializeField]
    private GameObject _buttonDailyBonus;
    [SerializeField]
    private Text _timeText;
    [SerializeField]
    private Button _watchVideoButton;
    [SerializeField]
    private List<DailyModel> _days;
    /// <summary>
    /// Holds the first day whose PlayerPrefs flag is not 1. It is the day that gets paid, and
    /// WatchVideo checks it for null.
    /// </summary>
    private DailyModel _currentDayBonus;
    private DateTime _nextTime;
    /// <summary>
    /// Set when the last day is used and a milestone cycle is still locked, so CheckDailyBonus
    /// leaves the lock message in _timeText instead of writing the countdown.
    /// </summary>
    private bool lockDailyBonus;

    /// <summary>
    /// When true, the automatic popup and button enable are skipped for the current ready period.
    /// GetBonus clears it.
    /// </summary>
    [SerializeField]
    private bool _showedDailyOnce;
    private void Start()
    {
        // Must run before GetCurrentDailyBonusModel, so day flags reset for a newly opened cycle
        // are read as unused.
        CheckDailyBonusOpen();
        GetCurrentDailyBonusModel();
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("bonusday")))
        {
            // A missing claim time is set to now, so a first run can claim at once.
            PlayerPrefs.SetString("bonusday", DateTime.Now.ToString());
        }
        _nextTime = DateTime.Parse(PlayerPrefs.GetString("bonusday"));
        if(PlayerPrefs.GetInt("5") < 2)
        {
            _showedDailyOnce = true;
        }
        // Range(0,5) returns 0 to 4, so the values 0 and 1 skip the automatic popup for this
        // session, a 2 in 5 chance.
        if(UnityEngine.Random.Range(0,5) < 2)
        {
            _showedDailyOnce = true;
        }

    }
    private void LateUpdate()
    {
        CheckDailyBonus();
    }
    private void GetCurrentDailyBonusModel()
    {
        for (int i = 0; i < _days.Count; i++)
        {
            // Days match keys day1, day2 and so on by position. The loop stops at the first
            // unclaimed day, and if all are claimed _currentDayBonus is not reassigned.
            if (PlayerPrefs.GetInt("day" + (i + 1)) == 1)
            {
                _days[i].SetUsed(true, "day" + (i + 1));
            }
            else
            {
                _days[i].SetUsed(false, "day" + (i + 1));
                _currentDayBonus = _days[i];
                break;
            }
        }
        // Reads the last element, so _days must not be empty.
        if (PlayerPrefs.GetInt(_days[(_days.Count - 1)].Name) == 1) // 9 ци ден, дали е използван
        {
            _buttonDailyBonus.GetComponent<Button>().interactable = false;
            //мястото за бонус 200 случай
            if(PlayerPrefs.GetInt("bonus200") == 0)
			{
                _timeText.text = "Win Level 200\nTo Unlock";
                lockDailyBonus = true;
            }
            else if(PlayerPrefs.GetInt("bonus400") == 0)
			{
                _timeText.text = "Win Level 400\nTo Unlock";
                lockDailyBonus = true;
            }
            else
			{
                // Both milestone cycles are already spent, so the bonus entry is hidden entirely.
                _buttonDailyBonus.SetActive(false);
                _timeText.gameObject.SetActive(false);
            }


        }
    }
    private void CheckDailyBonus()
    {
        // Example: with 2 h 30 min 15 s left, the ticks become a DateTime on the first day, and
        // HH:mm:ss shows 02:30:15.
        TimeSpan timeLeft = _nextTime.Subtract(DateTime.Now);
        
        if (DateTime.Now >= _nextTime)
        {
            if (DateTime.Now.Date >= _nextTime.Date)
            {
                if(!lockDailyBonus)
				{
                    _timeText.text = "Get Bonus Now!";
                }

                // The popup opens only once per ready period, and only when CP_Manager exists and
                // is not ReadyToCP.
                if (!_showedDailyOnce && CP_Manager.Instance && !CP_Manager.Instance.ReadyToCP)
                {
                    _watchVideoButton.interactable = true;
                    if(_watchVideoButton.GetComponentInChildren<Text>())
                        _watchVideoButton.GetComponentInChildren<Text>().color = _watchVideoButton.colors.normalColor;
                    _showedDailyOnce = true;
                    if (_currentDayBonus != null)
                    {
                        if (!_dailyBonus.active)
                        {
                            ShowHideDailyBonus();
                        }
                    }
                }
                // Returning here keeps the video button enabled, because the code below would
                // disable it.
                return;
            }
        }
        if (timeLeft.Days > 0)
        {
            if (!lockDailyBonus)
            {
                _timeText.text = new DateTime(timeLeft.Ticks).ToString("dd:HH:mm:ss");
            }
        }
        else
        {
            if (!lockDailyBonus)
            {
                _timeText.text = new DateTime(timeLeft.Ticks).ToString("HH:mm:ss");
            }
        }
        if (_watchVideoButton.interactable)
        {
            if (_watchVideoButton.GetComponentInChildren<Text>())
                _watchVideoButton.GetComponentInChildren<Text>().color = _watchVideoButton.colors.disabledColor;
        }
        // Outside the ready period the button is forced off every frame.
        _watchVideoButton.interactable = false;
       
        //не е време да се получи бонуса
    }
    public void ShowHideDailyBonus()
    {
        _dailyBonus.SetActive(!_dailyBonus.active);
        // The level map is shown only while the panel is hidden.
        Map_Manager.Instance.ShowLevels(!_dailyBonus.active);
    }
    public void WatchVideo()
    {
        if (_currentDayBonus != null)
        {
            // Gold is paid only in RewardCallback, when the ad reports success.
            AdsManager.Instance.ShowRewardedVideo(RewardCallback);
        }
    }
    public void RewardCallback(bool result)
    {
        if (result)
            GetBonus();
        else
        {
            //no video has shown
        }
    }
    public void GetBonus()
    {
        PlayerPrefs.SetInt("Gold", PlayerPrefs.GetInt("Gold") + _currentDayBonus.GoldAmount);
        _watchVideoButton.interactable = false;
        if(_watchVideoButton.GetComponentInChildren<Text>())
            _watchVideoButton.GetComponentInChildren<Text>().color = _watchVideoButton.colors.disabledColor;
        // The next claim time is written as text and parsed back, so _nextTime matches what later
        // sessions read in Start.
        PlayerPrefs.SetString("bonusday", DateTime.Now.AddHours(24).ToString());
        _nextTime = DateTime.Parse(PlayerPrefs.GetString("bonusday"));
        PlayerPrefs.SetInt(_currentDayBonus.Name, 1);
        _currentDayBonus.SetUsed(true, _currentDayBonus.Name);
        // Cleared so the panel can open by itself when the next claim time arrives.
        _showedDailyOnce = false;
        // Selects the next unclaimed day, and applies the lock state if this claim was the last
        // day.
        GetCurrentDailyBonusModel();
        int gotBonus = PlayerPrefs.GetInt("GotBonus");
        gotBonus++;
        PlayerPrefs.SetInt("GotBonus", gotBonus);
        if (CP_Manager.Instance)
            CP_Manager.Instance.PostCountGotBonus(gotBonus);
        if (PlayerPrefs.GetInt("day9") == 0)
        {
            // Any earlier reminder with a positive id is cancelled before a new 24 hour one is
            // sent, so only one stays pending.
            int id = PlayerPrefs.GetInt("notify_bonus_id");
            if (id > 0)
                Assets.SimpleAndroidNotifications.NotificationManager.Cancel(id);
            id = Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(TimeSpan.FromHours(24), "Daily Bonus", "Your daily bonus is waiting for you.",
Color.white, Assets.SimpleAndroidNotifications.NotificationIcon.Bell);
            PlayerPrefs.SetInt("notify_bonus_id", id);
        }
		// The event names the unlocked cycle, checking bonus400 before bonus200.
		if (PlayerPrefs.GetInt("bonus400") == 1)
		{
			Analytics.CustomEvent("watch_bonus400");
		}
		else if (PlayerPrefs.GetInt("bonus200") == 1)
		{
			Analytics.CustomEvent("watch_bonus200");
		}
		else	
			Analytics.CustomEvent("watch_bonus");
	}
	private void CheckDailyBonusOpen()
	{
		// Passing a milestone for the first time sets its flag and clears every day flag, which
		// starts a fresh cycle. The flag stops this from repeating on later launches.
		if (PlayerPrefs.GetInt("200") > 1 && PlayerPrefs.GetInt("bonus200") == 0)
		{
			PlayerPrefs.SetInt("bonus200", 1);
			for (int i = 0; i < (_days.Count); i++) // 9 ден е бонус от 200 и Days change for bonus day 200;
			{
				PlayerPrefs.SetInt("day" + (i + 1), 0);
			}
			if (PlayerPrefs.GetInt(_days[(_days.Count - 1)].Name) == 1)
			{
				Analytics.CustomEvent("DailyBonus 200");
			}
		}
		if (PlayerPrefs.GetInt("400") > 1 && PlayerPrefs.GetInt("bonus400") == 0)
		{
			PlayerPrefs.SetInt("bonus400", 1);
			for (int i = 0; i < (_days.Count); i++)
			{
				PlayerPrefs.SetInt("day" + (i + 1), 0);
			}
			if (PlayerPrefs.GetInt(_days[(_days.Count - 1)].Name) == 1)
			{
				Analytics.CustomEvent("DailyBonus 400");
			}
		}
	}

}
