using UnityEngine;

public class Destroy : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if(GameManager.Instance.CurrentGameState == GameManager.GameState.Won || GameManager.Instance.CurrentGameState == GameManager.GameState.PreWin)
        {
            Destroy(gameObject);
        }
	}
    public void DestroyObject()
    {
        Destroy(gameObject);
    }
}
