/*
 * Draws one map level button from a PlayerPrefs value keyed by the level number. A value of 0
 * means locked; 1 to 4 mean unlocked with zero to three filled stars. SetLevel writes the label
 * and picks a font size from the number of digits. It then takes the background and star sprites
 * from Map_Manager and switches each star slot between its filled and empty image. LockLevel only
 * swaps the background sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level : MonoBehaviour
{
    public Image star1;
    public Image star2;
    public Image star3;
    public Image star1Empty;
    public Image star2Empty;
    public Image star3Empty;
    public int LevelNumber;
    public void SetLevel(int number)
    {
        LevelNumber = number;

        GetComponentInChildren<Text>().text = number.ToString();
        // Font size follows the digit count: 7 gets 110, 42 gets 100 and 250 gets 95. A number of
        // 1000 or more keeps the existing size.
        if(number < 10)GetComponentInChildren<Text>().fontSize=110;
        else if(number < 100)GetComponentInChildren<Text>().fontSize = 100;
        else if(number < 1000)GetComponentInChildren<Text>().fontSize = 95;

        // The key is the level number as a string, for example "12". A level with no saved key
        // reads as 0 and is shown locked.
        int state = PlayerPrefs.GetInt(LevelNumber.ToString());
        if (state != 0)
        {
            // Unlocked levels take their sprites from Map_Manager every time this runs.
            GetComponent<Image>().sprite = Map_Manager.Instance.levelUnlock;
            GetComponentInChildren<Text>().text = LevelNumber.ToString();
            star1.sprite = Map_Manager.Instance.star;
            star1Empty.sprite = Map_Manager.Instance.starempty;
            star2.sprite = Map_Manager.Instance.star;
            star2Empty.sprite = Map_Manager.Instance.starempty;
            star3.sprite = Map_Manager.Instance.star;
            star3Empty.sprite = Map_Manager.Instance.starempty;

            // The number of filled stars is the state minus one, so 4 gives three filled stars and
            // 1 gives three empty ones. Any other nonzero value leaves the star objects as they
            // were.
            if (state == 4)
            {
                star1.gameObject.SetActive(true);
                star2.gameObject.SetActive(true);
                star3.gameObject.SetActive(true);
                star1Empty.gameObject.SetActive(false);
                star2Empty.gameObject.SetActive(false);
                star3Empty.gameObject.SetActive(false);

            }
            if (state == 3)
            {
                star1.gameObject.SetActive(true);
                star2.gameObject.SetActive(true);
                star3.gameObject.SetActive(false);
                star1Empty.gameObject.SetActive(false);
                star2Empty.gameObject.SetActive(false);
                star3Empty.gameObject.SetActive(true);
            }
            if (state == 2)
            {
                star1.gameObject.SetActive(true);
                star2.gameObject.SetActive(false);
                star3.gameObject.SetActive(false);
                star1Empty.gameObject.SetActive(false);
                star2Empty.gameObject.SetActive(true);
                star3Empty.gameObject.SetActive(true);
            }
            if (state == 1)
            {
                star1Empty.gameObject.SetActive(true);
                star2Empty.gameObject.SetActive(true);
                star3Empty.gameObject.SetActive(true);
                star1.gameObject.SetActive(false);
                star2.gameObject.SetActive(false);
                star3.gameObject.SetActive(false);
            }


        }
        else
        {
            // A locked level shows no number and no stars, and its Button component is disabled so
            // it can't be clicked.
            GetComponent<Image>().sprite = Map_Manager.Instance.lockLevel;
            GetComponentInChildren<Text>().text = string.Empty;
            star1.gameObject.SetActive(false);
            star2.gameObject.SetActive(false);
            star3.gameObject.SetActive(false);
            star1Empty.gameObject.SetActive(false);
            star2Empty.gameObject.SetActive(false);
            star3Empty.gameObject.SetActive(false);
            GetComponent<Button>().enabled = false;
        }



    }

    /// <summary>
    /// Only the background sprite changes; the label, stars and button state are left untouched.
    /// </summary>
    public void LockLevel(Sprite lockSprite)
    {
        GetComponent<Image>().sprite = lockSprite;
    }
}
