/*
 * Shows an exit confirmation popup that is hidden at start and opened by Escape or OpenPopup.
 * Opening it hides the map levels and Stay shows them again, while Quit either closes the
 * application or loads the configured scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;
public class ExitPopup : MonoBehaviour
{
    [SerializeField]
    private GameObject _popup;
    [SerializeField]
    private string Scene = "Map";
	// Use this for initialization
	void Start ()
    {
        _popup.SetActive(false);
    }
	
	// Update is called once per frame
	void Update ()
    {
	
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            OpenPopup();
        }
	}
    public void OpenPopup()
    {
        _popup.SetActive(true);
        Map_Manager.Instance.ShowLevels(false);
    }
    public void Stay()
    {
        _popup.SetActive(false);
        Map_Manager.Instance.ShowLevels(true);
    }
    public void Quit()
    {
        // Setting Scene to "Exit" quits the application; any other value, such as the default
        // "Map", is loaded as a scene.
        if (Scene == "Exit")
            Application.Quit();
        else
            SceneManager.LoadScene(Scene);
    }
}
