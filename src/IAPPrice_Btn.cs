/*
 * Fills this Text with the UnityIAP price for PriceName at startup.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPPrice_Btn : MonoBehaviour {
    public string PriceName;

    void Start () {
        GetComponent<Text>().text = UnityIAP.Instance.GetPrice(PriceName);
	}	
}
