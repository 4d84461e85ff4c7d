/*
 * A bomb brick explodes like any brick, then plays the bomb sound if a SoundManager exists.
 */
using UnityEngine;

public class Block_Bomb : BlockBase
{
  

    public override void PlayAnimation()
    {
        base.PlayAnimation();
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.BombSound();
        }
    }
}
