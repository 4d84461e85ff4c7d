/*
 * Plays the Start and Map scenes through World's commands and checks what the map builds from
 * PlayerPrefs. A level's pref opens it, and values 2 to 4 give it one to three stars; gold,
 * boosters, sound switches and daily-bonus days are prefs too. Tests that need prefs set them
 * before entering the map, since the map reads them as it loads, and Revisit goes back through the
 * title so a changed pref is read again. Purchases, rewarded ads, notifications and opened links
 * are checked through Output, and the promotion's data and click count through the Firebase
 * database.
 */
using System;
using System.Linq;
using Firebase.Database;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The title, the level map and its panels, shops, daily bonus, promotion and exit popup.
public class MapTests : World
{
    static int Pref(string key) => PlayerPrefs.GetInt(key);
    static string Art(string name) => Find(name).GetComponent<Image>().sprite.name;
    /// <summary>
    /// A booster counts as chosen when its first child is active.
    /// </summary>
    static bool Check(string booster) => Find(booster).transform.GetChild(0).gameObject.activeSelf;
    static string Label(string button) => Find(button).GetComponentInChildren<Text>().text;
    /// <summary>
    /// The first direct child with that name, whether it is active or not.
    /// </summary>
    static GameObject Child(string button, string name) => Find(button).transform.Cast<Transform>().First(c => c.name == name).gameObject;
    /// <summary>
    /// Out to the title and back into the map, so the map is built again from the prefs.
    /// </summary>
    static void Revisit() => Run("click Settings", "click Title", "click Play", "wait 1");

    // a level button's active stars, in order
    static string Stars(string button) => string.Join(" ", Find(button).transform.Cast<Transform>()
        .Where(c => c.gameObject.activeSelf && c.GetComponent<Text>() == null).Select(c => c.name));

    [Fact]
    public void TitleToMapAndBack()
    {
        Run("click Play", "wait 1", "click ClosePromo");
        Assert.Equal("Map", Engine.SceneName);
        // Level 1 is open with pref 1 and drawn as the current level.
        Assert.Equal(1, Pref("1"));
        Assert.Equal("1", Label("Level1"));
        Assert.Equal("levelCurrent", Art("Level1"));
        Assert.Equal("0", Text("Gold"));
        Run("click Settings", "click Title");
        Assert.Equal("Start", Engine.SceneName);
        Assert.True(Shown("Play"));
    }

    [Fact]
    public void LevelMapFromPrefs()
    {
        // Per level: 4 gives three stars, 3 two, 2 one, and 1 leaves it open with none.
        int[] states = { 4, 3, 2, 1, 2, 1 };
        for (int i = 0; i < 6; i++)
            PlayerPrefs.SetInt((i + 1).ToString(), states[i]);
        ToMap(6, 6);
        Assert.Equal("star1 star2 star3", Stars("Level1"));
        Assert.Equal("star1 star2 star3Empty", Stars("Level2"));
        Assert.Equal("star1 star2Empty star3Empty", Stars("Level3"));
        Assert.Equal("star1Empty star2Empty star3Empty", Stars("Level4"));
        // Levels 5 and 6 sit on cloned buttons named Level1(Clone) and Level2(Clone).
        Assert.Equal(("5", "6"), (Label("Level1(Clone)"), Label("Level2(Clone)")));
        // The furthest open level, 6, is the current one; level 5 below it is drawn unlocked.
        Assert.Equal("levelCurrent", Art("Level2(Clone)"));
        Assert.Equal("levelUnlock", Art("Level1(Clone)"));
        Run("click 5");
        Assert.Equal("5", Text("LevelNumber"));
        // The panel shows level 5's one star.
        Assert.True(Shown("Star1") && !Shown("Star2"));
    }

    [Fact]
    public void PlayPanelClosedAndPlayed()
    {
        PlayerPrefs.SetInt("2", 3);
        // TargetLevel2 is shown as the target and becomes level 2's moves on entry.
        PlayerPrefs.SetInt("TargetLevel2", 35);
        ToMap(2, 1);
        Run("click 2");
        Assert.True(Shown("PlayPanel"));
        Assert.Equal("2", Text("LevelNumber"));
        Assert.Equal("35", Text("TargetScore"));
        Assert.True(Shown("Star1") && Shown("Star2") && !Shown("Star3"));
        Run("click ClosePlay");
        Assert.False(Shown("PlayPanel"));
        Run("click 2", "click Play", "wait 1");
        Assert.Equal("Game", Engine.SceneName);
        Assert.Equal(2, Pref("CurrentLevel"));
        Assert.Equal(35, LevelsManager.Instance.LimitLevel);
    }

    [Fact]
    public void SoundAndMusicSwitchesRemembered()
    {
        ToMap();
        Run("click Settings");
        Assert.Equal("_soundOn", Art("Sound"));
        Run("click Sound", "click Music");
        // 1 means off. The map's sprites carry a leading underscore, unlike the level's.
        Assert.Equal((1, 1), (Pref("SoundOn"), Pref("MusicOn")));
        Assert.Equal(("_soundOff", "_musicOff"), (Art("Sound"), Art("Music")));
        Revisit();
        Assert.Equal(("_soundOff", "_musicOff"), (Art("Sound"), Art("Music")));
        Run("click Settings", "click Sound");
        Assert.Equal(0, Pref("SoundOn"));
        Assert.Equal("_soundOn", Art("Sound"));
    }

    [Fact]
    public void BoosterShopAndBoostersUsed()
    {
        PlayerPrefs.SetInt("Gold", 12);
        ToMap();
        // A fireball costs 6 of the 12 gold and ticks it; clicking it again refunds the gold.
        Run("click 1", "click Fireball");
        Assert.Equal((6, 1, true), (Pref("Gold"), Pref("Fireball"), Check("Fireball")));
        Run("click Fireball");
        Assert.Equal((12, 0, false), (Pref("Gold"), Pref("Fireball"), Check("Fireball")));
        // Fireball and moves spend all 12 gold. With none left the paddle is not bought, and the
        // store opens instead.
        Run("click Fireball", "click Moves", "click Paddle");
        Assert.Equal((0, 1, 0), (Pref("Gold"), Pref("Limit"), Pref("Paddle")));
        Assert.True(Shown("Store"));
        Run("click CloseStore", "click Play", "wait 1");
        // Entering the level uses the boosters up: five extra moves and the fire effect.
        Assert.Equal((0, 0), (Pref("Fireball"), Pref("Limit")));
        Assert.Equal(30 + 5, LevelsManager.Instance.LimitLevel);
        Assert.True(Shown("Fire"));
    }

    [Fact]
    public void GoldStoreAndStarterPack()
    {
        ToMap();
        Run("click Shop");
        Assert.All(Engine.Objects.Where(o => o.name == "Price"), p => Assert.Equal("0.99$", p.GetComponent<Text>().text));
        // Payments are declined until ApprovePurchases is set, and the decline is logged.
        Run("click Gold12");
        Assert.Equal(0, Pref("Gold"));
        Assert.Contains("PaymentDeclined", Output.ToString());
        Assert.False(PlayerPrefs.HasKey("NoAds"));
        UnityPurchasing.ApprovePurchases = true;
        Run("click Gold12");
        // An approved gold pack also sets NoAds.
        Assert.Equal((16, 1), (Pref("Gold"), Pref("NoAds")));
        Run("click CloseStore", "click StarterPack", "click BuyStarter");
        // The starter pack adds 100 gold.
        Assert.Equal((116, 1), (Pref("Gold"), Pref("StarterPack")));
    }

    [Fact]
    public void DailyBonusPaidAfterVideo()
    {
        ToMap();
        Run("click DailyBonus", "click WatchVideo");
        Assert.Contains("Ad: rewarded video shown", Output.ToString());
        // Day one pays 5 gold and marks only day1.
        Assert.Equal((5, 1, 0), (Pref("Gold"), Pref("day1"), Pref("day2")));
        TimeSpan wait = DateTime.Parse(PlayerPrefs.GetString("bonusday")) - DateTime.Now;
        // The next bonus is due about a day later, matching the notification scheduled for one day
        // ahead.
        Assert.InRange(wait.TotalHours, 23.9, 24);
        int id = Pref("notify_bonus_id");
        Assert.Contains("Notification " + id + " in 1.00:00:00: Daily Bonus", Output.ToString());
    }

    [Fact]
    public void DailyBonusLockedAfterNineDaysUntilLevel200()
    {
        for (int day = 1; day <= 9; day++)
            PlayerPrefs.SetInt("day" + day, 1);
        ToMap();
        Assert.False(Find("DailyBonus").GetComponent<Button>().interactable);
        Assert.Equal("Win Level 200\nTo Unlock", Text("BonusTime"));
        // Winning level 200 clears the nine days and sets bonus200, which opens the bonus again.
        PlayerPrefs.SetInt("200", 2);
        Revisit();
        Assert.Equal((0, 0, 1), (Pref("day1"), Pref("day9"), Pref("bonus200")));
        Assert.True(Find("DailyBonus").GetComponent<Button>().interactable);
        Assert.Equal("Get Bonus Now!", Text("BonusTime"));
    }

    [Fact]
    public void PromotionShownAndClosed()
    {
        Run("click Play", "wait 1");
        Assert.True(Shown("PromoPanel"));
        Texture2D image = Find("PromoAd").GetComponent<Image>().sprite.texture;
        // 64 by 64, as read from the downloaded image's header.
        Assert.Equal((64, 64), (image.width, image.height));
        Run("click ClosePromo");
        Assert.False(Shown("PromoPanel"));

        // the only app listed is this game itself: nothing is promoted
        Engine.Reset();
        FirebaseDatabase.DefaultInstance.RootReference.Child("Retro/Apps/1/Link").SetValueAsync(Application.identifier);
        Engine.LoadScene("Start");
        Run("wait 0.1", "click Play", "wait 1");
        Assert.Equal("Map", Engine.SceneName);
        Assert.False(Shown("PromoPanel"));
    }

    [Fact]
    public void PromotionClickedOnce()
    {
        Run("click Play", "wait 1");
        Assert.True(Shown("PromoIcon"));
        Run("click PromoAd");
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.retro.othergame", Output.ToString());
        // The click count under Retro/Clickscp reaches 1.
        object clicks = FirebaseDatabase.DefaultInstance.RootReference.Child("Retro/Clickscp").GetValueAsync().Result.Value;
        Assert.Equal(1, Convert.ToInt32(clicks));
        // A pref named after the promoted app marks it as clicked, and the app is not offered
        // again.
        Assert.True(PlayerPrefs.HasKey("com.retro.othergame"));
        Revisit();
        Assert.False(Shown("PromoPanel") || Shown("PromoIcon"));
    }

    [Fact]
    public void ExitPopupStayAndQuit()
    {
        ToMap();
        Assert.False(Shown("ExitPanel"));
        Run("key Escape");
        Assert.True(Shown("ExitPanel"));
        Run("click Stay");
        Assert.False(Shown("ExitPanel"));
        Run("key Escape", "click Quit");
        // Quit sets Engine's QuitRequested.
        Assert.True(Engine.QuitRequested);
    }

    // a locked level: lock art, no number or stars, cannot be tapped; an open one: its art and star sprites
    [Fact]
    public void LevelButtonArtAndLock()
    {
        ToMap(2, 1);
        Assert.Equal(("levelUnlock", "lockLevel"), (Art("Level2"), Art("Level3")));
        Assert.Equal(("star", "starempty"), (Child("Level2", "star1").GetComponent<Image>().sprite.name, Child("Level2", "star3Empty").GetComponent<Image>().sprite.name));
        Assert.Equal(("", ""), (Label("Level3"), Stars("Level3")));
        Run("click Level3");
        // The tap on a locked button is refused and logged.
        Assert.Contains("'Level3' cannot be tapped now", Output.ToString());
        Assert.False(Shown("PlayPanel"));
    }

    // the rate button, which opens the game's store page, only once level 6 is open; the furthest level stays the current one
    [Fact]
    public void RateButtonAndFurthestLevel()
    {
        PlayerPrefs.SetInt("LastLevel", 3);
        // With LastLevel 3, level 3 stays the current one.
        ToMap(3, 2);
        Assert.False(Shown("RateUs"));
        Assert.Equal("levelCurrent", Art("Level3"));
        // Opening level 6 shows the rate button on the next visit.
        PlayerPrefs.SetInt("6", 1);
        Revisit();
        Assert.True(Shown("RateUs"));
        Run("click RateUs");
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.retro.brickbreaker", Output.ToString());
    }

    // once level 5 is won the daily bonus may open by itself (seeded), but not while the promotion is up
    [Fact]
    public void DailyBonusOpensItselfAfterPromotion()
    {
        PlayerPrefs.SetInt("5", 2);
        Run("click Play", "wait 1");
        Assert.False(Shown("DailyPanel"));
        Run("click ClosePromo");
        Assert.True(Shown("DailyPanel"));
    }
}
