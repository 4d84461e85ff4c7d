/*
 * Assembles the Map scene: a canvas with four level buttons, play and settings panels, and the
 * daily bonus, store, starter pack, exit and promo UI. Each piece is wired by persistent OnClick
 * listeners to the manager that owns it. Each manager's component is created first so buttons can
 * target it, and its fields are filled by name once the pieces exist. The Self helper passes the
 * clicked button's own GameObject to its handler, which the level buttons and boosts rely on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Build;

// What the Map scene holds.
public static class MapScene
{
    public static void Create()
    {
        MainCamera();

        Transform ui = Obj("Canvas").transform;
        Image Img(string name, Transform parent) => Obj(name, parent).AddComponent<Image>();
        // Adds the button with no listener, then one whose argument is the button's own
        // GameObject, which can only be named once the button exists.
        Button Self(string name, Transform parent, Object target, string method, string text = null)
        {
            Button b = Button(name, parent, null, null, null, text);
            b.onClick.AddPersistentListener(target, method, b.gameObject);
            return b;
        }

        var map = Obj("Map_Manager").AddComponent<Map_Manager>();
        GameObject levels = Obj("AllLevels", ui);
        var buttons = new Button[4];
        // Places the four level buttons in a zigzag: i = 0..3 gives x = -1, 1, -1, 1 and y = -4,
        // -1.5, 1, 3.5.
        for (int i = 0; i < 4; i++)
        {
            Button b = buttons[i] = Self("Level" + (i + 1), levels.transform, map, "OnClickLevels", "");
            b.transform.localPosition = new Vector3(i % 2 == 0 ? -1 : 1, i * 2.5f - 4);
            var stars = new List<object>();
            // Builds name, Image pairs, so Add<Level> sets each of Level's star fields to the
            // Image of the same name on that button.
            foreach (string s in new[] { "star1", "star2", "star3", "star1Empty", "star2Empty", "star3Empty" })
                stars.AddRange(new object[] { s, Img(s, b.transform) });
            Add<Level>(b.gameObject, stars.ToArray());
        }

        GameObject play = Panel("PlayPanel", ui);
        GameObject settings = Panel("SettingsPanel", ui);
        Button("Play", play.transform, map, "PlayGame", text: "Play");
        Button("ClosePlay", play.transform, map, "ClosePlay");
        Button("Settings", ui, map, "ShowCloseSettings");
        Button("Title", settings.transform, map, "GoToStart");
        Set(map, "LevelsButtons", buttons);
        // maxLevel is the number of TextAssets found under Resources/Levels when the scene is
        // built.
        Set(map, "maxLevel", Resources.LoadAll<TextAsset>("Levels").Length);
        Set(map, "DistanceBetweenBtn", 10f);
        foreach (string s in new[] { "star", "starempty", "lockLevel", "levelUnlock", "levelCurrent", "_soundOn", "_soundOff", "_musicOn", "_musicOff" })
            Set(map, s, Art(s));
        Set(map, "levelText", Label("LevelNumber", play.transform));
        Set(map, "targetScore", Label("TargetScore", play.transform));
        for (int i = 1; i <= 3; i++)
            Set(map, "star" + i, Img("Star" + i, play.transform));
        Set(map, "playPanel", play);
        Set(map, "settings", settings);
        Set(map, "allLevels", levels);
        Set(map, "_soundButton", Button("Sound", settings.transform, map, "SoundClick"));
        Set(map, "_musicButton", Button("Music", settings.transform, map, "MusicClick"));
        Set(map, "_rateUsButton", Button("RateUs", ui, map, "RateUs").gameObject);
        Set(map, "Gold", Label("Gold", ui, "0"));

        var daily = Obj("DailyBonusManager").AddComponent<DailyBonus>();
        GameObject dailyPanel = Panel("DailyPanel", ui);
        // Gold per day, read as gold[i - 1]: Day1 gets 5, Day7 gets 20, Day9 gets 50.
        int[] gold = { 5, 5, 10, 10, 15, 15, 20, 25, 50 };
        var days = new List<DailyModel>();
        for (int i = 1; i <= 9; i++)
        {
            // Day buttons get no OnClick listener.
            Button day = Button("Day" + i, dailyPanel.transform, null, null);
            days.Add(Add<DailyModel>(day.gameObject, "_usedBonusImage", Art("used"), "_usedBonus", Obj("Used", day.transform, active: false),
                "GoldAmount", gold[i - 1], "Name", "day" + i));
        }
        Button dailyButton = Button("DailyBonus", ui, daily, "ShowHideDailyBonus");
        Set(daily, "_dailyBonus", dailyPanel);
        Set(daily, "_days", days);
        Set(daily, "_buttonDailyBonus", dailyButton.gameObject);
        Set(daily, "_timeText", Label("BonusTime", dailyButton.transform));
        Set(daily, "_watchVideoButton", Button("WatchVideo", dailyPanel.transform, daily, "WatchVideo", text: "Watch video"));
        Button("CloseDaily", dailyPanel.transform, daily, "ShowHideDailyBonus");

        var iap = Obj("IAPManager").AddComponent<IAPManager>();
        GameObject store = Panel("Store", ui);
        Button("Shop", ui, iap, "OpenCloseIAP");
        Button("CloseStore", store.transform, iap, "OpenCloseIAP");
        // Each pack button passes its amount as a string, e.g. Gold125 calls Buy("125"), and its
        // Price label gets the matching UnityIAP value in PriceName.
        foreach (var (amount, price) in new[] { ("12", UnityIAP.Buy_12_Gold), ("39", UnityIAP.Buy_39_Gold), ("125", UnityIAP.Buy_125_Gold),
            ("250", UnityIAP.Buy_250_Gold), ("720", UnityIAP.Buy_720_Gold) })
        {
            Button pack = Button("Gold" + amount, store.transform, iap, "Buy", amount);
            Add<IAPPrice_Btn>(Label("Price", pack.transform).gameObject, "PriceName", price);
        }
        // A boost button on the play panel passes itself to its IAPManager method and carries an
        // inactive Check child.
        GameObject Boost(string name, string method)
        {
            Button b = Self(name, play.transform, iap, method);
            Obj("Check", b.transform, active: false);
            return b.gameObject;
        }
        Set(iap, "_IapStore", store);
        Set(iap, "fireballBoost", Boost("Fireball", "BuyFireball"));
        Set(iap, "paddleBoost", Boost("Paddle", "BuyPaddle"));
        Set(iap, "movesBoost", Boost("Moves", "BuyLimits"));
        Set(iap, "_initOnStart", true);

        var starter = Obj("StarterPackIAP").AddComponent<StarterPackIAP>();
        GameObject starterPanel = Panel("StarterPanel", ui);
        Button("BuyStarter", starterPanel.transform, starter, "BuyStarterPack");
        Button("CloseStarter", starterPanel.transform, starter, "ShowHideStarterPack");
        Set(starter, "_starterPackPanel", starterPanel);
        Set(starter, "_starterPackButton", Button("StarterPack", ui, starter, "ShowHideStarterPack").gameObject);

        var exit = Obj("ExitPopup").AddComponent<ExitPopup>();
        // Unlike the other panels, the exit panel starts active.
        GameObject popup = Panel("ExitPanel", ui, true);
        Button("Stay", popup.transform, exit, "Stay");
        Button("Quit", popup.transform, exit, "Quit");
        Set(exit, "_popup", popup);
        Set(exit, "Scene", "Exit");

        GameObject promo = Obj("PromoIcon", ui);
        // The promo button has no listener; CP_Icon gets the icon root and the button.
        Add<CP_Icon>(Obj("CP_Icon"), "iconCP", promo, "icon", Button("Promo", promo.transform, null, null));
        Obj("UnityIAP").AddComponent<UnityIAP>();
    }
}
