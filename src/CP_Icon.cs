/*
 * Shows a clickable cross-promotion icon once CP_Manager has finished downloading its image. Start
 * hides the icon, then SetIconCP asks CanOpenCp. CanOpenCp reschedules SetIconCP every second
 * until the manager, its URLs and the download are ready. After that it decides once whether the
 * icon may appear.
 */
using UnityEngine;
using UnityEngine.UI;

public class CP_Icon : MonoBehaviour
{
    [SerializeField]
    private GameObject iconCP;
    [SerializeField]
    private Button icon;

    // Start is called before the first frame update
    void Start()
    {
        iconCP.SetActive(false);
        SetIconCP();
    }
    void SetIconCP()
    {
        if (CanOpenCp())
        {
            // The sprite covers the whole downloaded texture, with its pivot at the bottom-left
            // corner (0,0).
            icon.image.sprite = Sprite.Create(CP_Manager.Www.texture, new Rect(0, 0, CP_Manager.Www.texture.width, CP_Manager.Www.texture.height), new Vector2(0, 0));
            iconCP.gameObject.SetActive(true);
            icon.onClick.AddListener(CP_Manager.Instance.ClickOnCrossPromotion);
        }
    }
    private bool CanOpenCp()
    {
        if (!CP_Manager.Instance || CP_Manager.Instance.ImageUrl == null || CP_Manager.Instance.LinkApp == null || CP_Manager.Www == null || !CP_Manager.Www.isDone)
        {
            // This is the retry loop: while data is missing, SetIconCP runs again after one
            // second. Once data is ready and the checks below fail, no retry is scheduled and the
            // icon stays hidden.
            Invoke("SetIconCP", 1);
            return false;
        }

        // RandomShow passes at -2 or at any value of 0 or more; -1 and anything below -2 fail. Any
        // purchase sets NoAds to 1, which hides the icon from then on.
        if (CP_Manager.Instance.RandomShow != -1 && CP_Manager.Instance.RandomShow >= -2 && string.IsNullOrEmpty(CP_Manager.Www.error) && Application.identifier != CP_Manager.Instance.ImageUrl && !PlayerPrefs.HasKey(CP_Manager.Instance.LinkApp) && PlayerPrefs.GetInt("NoAds")==0)
        {
            return true;
        }

        return false;
    }

}
