/*
 * Builds the title scene. It creates a SoundManager with two sources and blank clips, an
 * AdsManager with fixed ids, a cross-promotion manager with its panel and two buttons, and a title
 * with a Play button. It also seeds the database under "Retro" with promotion counters and one app
 * entry, but only while no "Apps" node exists, so a later build leaves stored counts alone.
 */
using System.IO;
using Firebase.Database;
using UnityEngine;
using static Build;

// The title scene: the managers kept across scenes (sound, ads, cross-promotion) and a Play button to the map.
public static class StartScene
{
    public static void Create()
    {
        GameObject sound = Obj("SoundManager");
        // The pairs name SoundManager's serialized fields. _music and _effects get two separate
        // sources on the same object, so muting one leaves the other playing.
        Add<SoundManager>(sound, "_music", sound.AddComponent<AudioSource>(), "_effects", sound.AddComponent<AudioSource>(),
            "_click", new AudioClip(), "_brick", new AudioClip(), "_bomb", new AudioClip(), "_bonus", new AudioClip(), "_buy", new AudioClip(),
            "_buyBoost", new AudioClip(), "_star1", new AudioClip(), "_star2", new AudioClip(), "_star3", new AudioClip());
        Add<AdsManager>(Obj("AdsManager"), "bannerId", "banner", "videoId", "interstitial", "rewardedId", "rewarded", "videoId_IOS", "interstitial-ios");

        GameObject promo = Obj("CP_Manager");
        var manager = promo.AddComponent<CP_Manager>();
        GameObject panel = Panel("PromoPanel", promo.transform, animated: false);
        Set(manager, "_panelCp", panel);
        Set(manager, "_interstitial", Button("PromoAd", panel.transform, null, null));
        Set(manager, "_exitInterstitial", Button("ClosePromo", panel.transform, null, null));
        DatabaseReference apps = FirebaseDatabase.DefaultInstance.RootReference.Child("Retro");
        // Result waits for the read; the snapshot alone decides whether to seed.
        if (!apps.GetValueAsync().Result.HasChild("Apps"))
        {
            apps.Child("Downloads").SetValueAsync(0);
            apps.Child("Clickscp").SetValueAsync(0);
            apps.Child("Showrandom").SetValueAsync(1);
            apps.Child("Apps/1/Link").SetValueAsync("com.retro.othergame");
            // The promo image is given as a file URL to Promo.png in the data folder.
            apps.Child("Apps/1/Image").SetValueAsync("file://" + Path.Combine(Application.dataPath, "Promo.png"));
        }

        GameObject title = Obj("Title");
        Label("Name", title.transform, "Retro");
        // the Play button loads the map through ExitPopup.Quit; disabled, its back key stays off the title
        var play = Add<ExitPopup>(title, "_popup", Panel("Popup", title.transform, animated: false), "Scene", "Map");
        play.enabled = false;
        Button("Play", title.transform, play, "Quit", text: "Play");
    }
}
