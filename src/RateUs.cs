/*
 * Stores a "rateus" flag in PlayerPrefs and opens the store page for Application.identifier on
 * Android or the Windows editor.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class RateUs :  MonoBehaviour
{

    public void Rateus()
    {
        PlayerPrefs.SetInt("rateus", 1);
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);

        }

        // The rate_us analytics event is sent only when a LevelsManager exists, and it carries the
        // level number.
        if(LevelsManager.Instance != null)
        {
            Analytics.CustomEvent("rate_us", new System.Collections.Generic.Dictionary<string, object>
            {{"Level", LevelsManager.Instance.LevelNumber }});
        }
    }
}
