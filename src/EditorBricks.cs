using UnityEngine;

public class EditorBricks : MonoBehaviour {
	public Sprite[] bricks;
	public static EditorBricks Instance { get; set;}
	// Use this for initialization
	void Start () {
		if (Instance!=null) {
			return;
        }
        Instance = this;
    }
    
    
    // Update is called once per frame
    void Update () {
	
	}
}
