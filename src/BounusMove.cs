/*
 * Moves its object down at Speed units per second while the game is playing, and destroys it once
 * the game is lost.
 */
using UnityEngine;

public class BounusMove : MonoBehaviour {
    public float Speed;
    

    // Update is called once per frame
    private void Update()
    {
        if(GameManager.Instance.CurrentGameState == GameManager.GameState.Playing)
            transform.Translate(Vector3.down * Time.deltaTime * Speed);
        if (GameManager.Instance.CurrentGameState == GameManager.GameState.Lose)
            Destroy(gameObject);
    }
}
