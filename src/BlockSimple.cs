/*
 * A brick whose sprite follows CurrentType. The metal types step down with each hit: gold to
 * silver, silver to bronze, and bronze to a random colored sprite with type other. Every HitMe
 * also plays a scale pulse that shrinks the brick and restores it, and _isAnimate keeps these
 * pulses from overlapping. SetFader starts a loop that fades the brick out and disables its
 * collider, then alternates visible and hidden phases until GameManager reports Won, after which
 * the brick is left visible and solid.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BlockSimple : BlockBase
{
    /// <summary>
    /// Hits left for the metal types: SetSprite sets it to 3, 2 or 1 and HitMe decrements it. Other
    /// types leave it unchanged.
    /// </summary>
    int _liveCount;
    int count;
    Collider2D _collider;

    [SerializeField]
    Sprite blue,green, white, red, purple , yellow ,
        silver, bronze, gold ,block , bomb;


    // Use this for initialization
    void Start()
    {
        // Sets the sprite at startup from whatever type was assigned before the first frame;
        // ChangeType handles later changes.
        SetSprite(CurrentType);
        _collider = GetComponent<Collider2D>();
    }

    void SetSprite(TypeBrick type)
    {
        switch (type)
        {
           
            // Non-metal types only swap the sprite and do not set _liveCount.
            case TypeBrick.block:
                GetComponentInChildren<SpriteRenderer>().sprite = block;
                break;
            case TypeBrick.bronze:
                GetComponentInChildren<SpriteRenderer>().sprite = bronze;
                _liveCount = 1;
                break;
            case TypeBrick.silver:
                GetComponentInChildren<SpriteRenderer>().sprite = silver;
                _liveCount = 2;
                break;
            case TypeBrick.gold:
                GetComponentInChildren<SpriteRenderer>().sprite = gold;
                _liveCount = 3;
                break;
            case TypeBrick.blue:
                GetComponentInChildren<SpriteRenderer>().sprite = blue;
                break;
            case TypeBrick.green:
                GetComponentInChildren<SpriteRenderer>().sprite = green;
                break;
            case TypeBrick.white:
                GetComponentInChildren<SpriteRenderer>().sprite = white;
                break;
            case TypeBrick.purple:
                GetComponentInChildren<SpriteRenderer>().sprite = purple;
                break;
            case TypeBrick.red:
                GetComponentInChildren<SpriteRenderer>().sprite = red;
                break;
            case TypeBrick.yellow:
                GetComponentInChildren<SpriteRenderer>().sprite = yellow;
                break;
            case TypeBrick.bomb:
                GetComponentInChildren<SpriteRenderer>().sprite = bomb;
                break;

        }
    }

    public void HitMe()
    {
        var scale = transform.localScale;
        // _isAnimate blocks a second pulse while one is running, but the type still changes below.
        // The base scale is read first; for example, a scale of 1 shrinks to 0.6 over 0.2s and
        // then returns to 1 over 0.2s.
        if (_isAnimate == false)
        {
            _isAnimate = true;
            transform.DOScale(scale * 0.6f, 0.2f).OnComplete(() =>
            {

                transform.DOScale(scale, 0.2f).OnComplete(() =>
                {
                    _isAnimate = false;
                });
            });
        }

        // Only the three metal types change on a hit, and every other type is left as it is.
        switch (CurrentType)
        {
            case TypeBrick.bronze:
                GetComponentInChildren<SpriteRenderer>().sprite = RandomColor();
                // A bronze brick gets a random color sprite directly instead of going through
                // SetSprite, and its type becomes other.
                CurrentType = TypeBrick.other;
                  _liveCount -- ;
                break; 
            case TypeBrick.silver:
                GetComponentInChildren<SpriteRenderer>().sprite = bronze;
                CurrentType = TypeBrick.bronze;
                _liveCount -- ;
                break; 
            case TypeBrick.gold:
                GetComponentInChildren<SpriteRenderer>().sprite = silver;
                CurrentType = TypeBrick.silver;
                _liveCount--;
                break; 
        }
    }

    public override void PlayAnimation()
    {
        base.PlayAnimation();
        // The sound plays only when a SoundManager exists.
        if(SoundManager.Instance != null)
        {
           SoundManager.Instance.BrickSound();
        }
    }

    public void ChangeType(TypeBrick type)
    {
        CurrentType = type;
        SetSprite(CurrentType);
    }

  public  Sprite RandomColor()
    {
        // The integer range excludes 6, so counter is 0 to 5, each value mapping to one of the six
        // colors.
        int counter = Random.RandomRange(0, 6);
        if (counter == 0)
        {
            return blue;
        }
        else if (counter == 1)
        {
            return green;
        }
        else if (counter == 2)
        {
            return red;
        }
        else if (counter == 3)
        {
            return yellow;
        }
        else if (counter == 4)
        {
            return white;
        }
        else if (counter == 5)
        {
            return purple;
        }
        else
            return white;
    }

    
    public void SetFader()
    {
        StartCoroutine(FaderBrick());
    }

    IEnumerator FaderBrick()
    {
        // The renderers are gathered once before the first 1.5 second wait, and the cycles below
        // reuse that list.
        var childSprites = gameObject.GetComponentsInChildren<SpriteRenderer>().ToList();
        yield return new WaitForSeconds(1.5f);
        foreach (var item in childSprites)
        {
            item.DOFade(0, 0.4f).OnComplete(() =>
            {
                // The collider is disabled only when a fade finishes, so the brick can still be
                // hit while it fades out.
                _collider.enabled = false;
            });

        }
        // Each cycle keeps the brick hidden 3s, fades it in, keeps it visible 5s and fades it out.
        // Won is checked only between cycles, so the loop can end up to about 8 seconds after the
        // win.
        while (GameManager.Instance.CurrentGameState != GameManager.GameState.Won)
        {
            yield return new WaitForSeconds(3);
            foreach (var item in childSprites)
            {
                item.DOFade(1, 0.4f).OnComplete(() =>
                {
                    _collider.enabled = true;
                });
            }
            yield return new WaitForSeconds(5);
            foreach (var item in childSprites)
            {
                item.DOFade(0, 0.6f).OnComplete(() =>
                {
                    _collider.enabled = false;
                });
            }
        }
        foreach (var item in childSprites)
        {
            // A zero-duration fade restores full opacity and turns the collider back on once the
            // level is won.
            item.DOFade(1, 0).OnComplete(() =>
            {
                _collider.enabled = true;
            });
        }
    }
}
