/*
 * Stores a brick's type, score and explosion flag; PlayAnimation marks the brick as exploded and
 * spawns an explosion sized to the brick.
 */
using UnityEngine;
public class BlockBase : MonoBehaviour
{
    [SerializeField]
    GameObject explostionPrefab;
    public enum TypeBrick  { empty , blue , green, yellow , red , white , purple, silver , bronze ,gold , block , other , bomb};

    public TypeBrick CurrentType;

    public bool IsExplosion;
    protected bool _isAnimate;

    public int ScoreBrick = 20;

    public virtual void PlayAnimation()
    {
        IsExplosion = true;
      var obj =  Instantiate(explostionPrefab, transform.position , Quaternion.identity);
      var localScale =  this.transform.localScale.x;
      localScale = localScale * obj.transform.localScale.x;
      // Example: a brick x-scale of 1.1 and a prefab x-scale of 2 give 2.2, then 2.2 / 2.2 = 1 on
      // both x and y.
      obj.transform.localScale = new Vector3(localScale / 2.2f, localScale / 2.2f);
    }
}
