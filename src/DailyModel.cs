/*
 * Marks a daily bonus button as claimed. SetUsed always stores the name, and only when result is
 * true does it swap the button sprite and show the used marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyModel : MonoBehaviour
{
    [SerializeField]
    private Sprite _usedBonusImage;
    [SerializeField]
    private GameObject _usedBonus;
    private Button _myButton;
    public int GoldAmount;
    public string Name;

    private void Awake()
    {
        _myButton = GetComponent<Button>();
    }
    public void SetUsed(bool result, string name)
    {
        Name = name;
        // A false result leaves the button's look unchanged. Nothing here switches a button back
        // once it is shown as used.
        if (result)
        {
            GetComponent<Button>().image.sprite = _usedBonusImage;
            _usedBonus.SetActive(true);
        }
    }
}
