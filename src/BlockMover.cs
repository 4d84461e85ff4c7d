/*
 * Starts an endless two-second, linear, back-and-forth tween of the block's local x, but only when
 * the direction is exactly right.
 */
using UnityEngine;
using DG.Tweening;

public class BlockMover : MonoBehaviour
{

    float _moveTo;
    // Use this for initialization
    void Start()
    {

    }

    public void Move(Vector2 scaleMove, Vector2 dir, int bricks)
    {
        if (dir == Vector2.right)
        {
            Debug.Log("Brick Move " + scaleMove + "  " + bricks);
            // Example: with a step of 1, 3 bricks and an own scale of 2, the target is 3 - 1 = 2.
            var xMove = (scaleMove.x * bricks) - (transform.localScale.x / 2);
            transform
                .DOLocalMoveX(xMove, 2)
                .SetLoops(-1, LoopType.Yoyo)
                .SetEase(Ease.Linear);
        }

    }


}
