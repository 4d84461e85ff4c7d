/*
 * Passes every object that collides with or enters this floor's 2D collider to
 * GameManager.FloorCollider.
 */
using UnityEngine;

public class FloorScript : MonoBehaviour {

    void OnCollisionEnter2D(Collision2D col)
    {
        GameManager.Instance.FloorCollider(col.gameObject);
    }
    void OnTriggerEnter2D(Collider2D col)
    {
        GameManager.Instance.FloorCollider(col.gameObject);
    }
}
