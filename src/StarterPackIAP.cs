/*
 * Runs the starter pack offer: a stored PlayerPrefs flag of 1 hides the offer button at start and
 * stops the panel from toggling.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class StarterPackIAP : MonoBehaviour
{

    [SerializeField] GameObject _starterPackPanel;
    [SerializeField] GameObject _starterPackButton;

    
    void Start()
    {
        if(PlayerPrefs.GetInt("StarterPack") == 1)
        {
            _starterPackButton.SetActive(false);
        }

    }

    public void ShowHideStarterPack()
    {

        if(!_starterPackPanel.active)
        {
            // This is logged before the flag check, so it fires even when the panel stays shut.
            Analytics.CustomEvent("StarterPack", new Dictionary<string, object>());

           
        }

        if(PlayerPrefs.GetInt("StarterPack") == 0)
        {
            _starterPackPanel.SetActive(!_starterPackPanel.active);
        }
    }

    public void BuyStarterPack()
    {
        UnityIAP.Instance.StarterPack();
        // This closes the panel if it is open and the flag is still 0.
        ShowHideStarterPack();
    }
}
