/*
 * Drives the ball's Rigidbody2D on each physics step while GameManager reports Playing, holding
 * the ball's speed at _speedY, and pins the ball in place during Pause. Collisions count
 * consecutive hits on block-type bricks; after the third hit the brick briefly becomes a trigger
 * and the ball gets a random velocity. Paddle hits send the ball away from the paddle's center and
 * raise its speed toward _maxSpeedY. Every collision and trigger contact is passed to
 * GameManager.BallCollider.
 */
using System.Collections;
using UnityEngine;

public class BallScript : MonoBehaviour
{
    /// <summary>
    /// Vector3.zero means no pause position is stored.
    /// </summary>
    Vector3 pausedPosition;
    /// <summary>
    /// Consecutive hits on block-type bricks since the last paddle hit or random restart.
    /// </summary>
    int countHitBlock;
    Rigidbody2D _rigidbody;
    int countHitPaddle;
    [SerializeField]
    float _speedY;
    [SerializeField]
    float _maxSpeedY = 5.5f;
    [SerializeField]
    GameObject fireBall;
    [HideInInspector]
    public bool isFireBall;

    // Use this for initialization
    void Start ()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        _rigidbody.velocity = Vector2.zero ;
        isFireBall = false;
        pausedPosition = Vector2.zero;
    }
	
	// Update is called once per frame
	void FixedUpdate ()
    {
        if (GameManager.Instance.CurrentGameState == GameManager.GameState.Playing)
        {
            if (_rigidbody.interpolation == RigidbodyInterpolation2D.None)
            {
                // Restores interpolation, which the pause branch turns off.
                _rigidbody.interpolation = RigidbodyInterpolation2D.Interpolate;
            }

            if (pausedPosition != Vector3.zero)
            {
                // Clearing the stored position lets the next pause capture a fresh one.
                pausedPosition = Vector3.zero;
            }

            if (countHitBlock < 3)
            {
                // Keeps the direction but fixes the magnitude. For example, a velocity of (3,4)
                // with _speedY 3.4 becomes (2.04,2.72).
                _rigidbody.velocity = _rigidbody.velocity.normalized * _speedY;
            }
            else
            {
                // Reached once countHitBlock is 3 or more; StartRandom resets the counter.
                StartRandom();
            }
            
            if (transform.parent != null)
            {
                // Detaches the ball from any parent so that it moves on its own once play runs.
                transform.SetParent(null);
            }

            // A near-horizontal path with a vertical speed between -0.8 and 0.8 gets a new
            // vertical speed between 0.9 and _speedY, keeping its sign (zero counts as upward), so
            // the ball cannot keep bouncing sideways. The next step normalizes the speed again.
            if (_rigidbody.velocity.y <= 0.8f && _rigidbody.velocity.y >= -0.8f)
            {
                if (_rigidbody.velocity.y >= 0)
                {
                    _rigidbody.velocity = new Vector2(_rigidbody.velocity.x, Random.RandomRange(0.9f, _speedY));
                    print(_rigidbody.velocity);
                }
                else
                {
                    _rigidbody.velocity = new Vector2(_rigidbody.velocity.x, Random.RandomRange(0.9f, _speedY) *-1);
                    print(_rigidbody.velocity);
                }
            }
        }
        else if (GameManager.Instance.CurrentGameState == GameManager.GameState.Pause)
        {
            // Captures the position once when the pause begins and pins the transform there on
            // every step.
            if (pausedPosition == Vector3.zero)
            {
                pausedPosition = transform.position;
            }
            transform.position = pausedPosition;
            _rigidbody.interpolation = RigidbodyInterpolation2D.None;
            print(transform.position);
        }
    }

    public void SetMinSpeed()
    {
        _maxSpeedY = 4.7f;
        _speedY =  3.4f;
    }

    public void MoveFireBehindBall()
    {
       fireBall.transform.position = new Vector3(fireBall.transform.position.x, fireBall.transform.position.y, fireBall.transform.position.z - 2);
    }

    public void SetFireBall(bool flag)
    {
        print(fireBall.active);
        fireBall.SetActive(flag);
        isFireBall = flag;
        print("Fireball");
    }

    public void StartBall()
    {
        // Fetches the rigidbody here in case StartBall runs before Start.
        if (_rigidbody == false)
        {
            _rigidbody = GetComponent<Rigidbody2D>();
        }

        _rigidbody.velocity = new Vector2(0, _speedY);
    }

    public void TriggerForSec(bool flag)
    {
        GetComponent<CircleCollider2D>().isTrigger = flag;
    }

    public void StartRandom()
    {
        // Both components are positive, so the ball heads up and to the right. FixedUpdate then
        // rescales the magnitude to _speedY.
        _rigidbody.velocity = (new Vector2(Random.RandomRange(0.2f, _speedY), Random.RandomRange(0.2f, _speedY)));
        print("Ball is Random Velocity  block is:" + countHitBlock);
        countHitBlock = 0;
    }

    public void StopBall()
    {
        _rigidbody.velocity = Vector2.zero;
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "Brick" && col.gameObject.GetComponent<BlockBase>().CurrentType == BlockBase.TypeBrick.block)
        {
            countHitBlock++;
            // From the third hit on, the brick becomes a trigger after a zero-second wait and
            // solid again after 0.4 seconds, so the ball passes through it once.
            if (countHitBlock > 2 )
            {
                StartCoroutine(ChangeBrickToTrigger(col.gameObject,0,true));
                StartCoroutine(ChangeBrickToTrigger(col.gameObject, 0.4f, false));
            }
        }
        if (col.gameObject.tag == "Paddle")
        {
            // Aims the ball from the paddle's center through the ball, so a hit near the paddle's
            // edge leaves at a wider angle.
            Vector2 start = col.transform.position;
            Vector2 end = gameObject.transform.position;
            Vector2 vectorToTarget = end - start;
            Vector2 direct = vectorToTarget.normalized;
           _rigidbody.velocity = direct * _speedY;

            countHitBlock = 0;

            // The check comes before the 0.1 increment, so the speed can end up to 0.1 above
            // _maxSpeedY.
            if (_speedY < _maxSpeedY)
                _speedY += 0.1f;
        }

        GameManager.Instance.BallCollider(col.gameObject);
   
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        GameManager.Instance.BallCollider(other.gameObject);
    }

    IEnumerator ChangeBrickToTrigger(GameObject brick , float time , bool flag)
    {
        yield return new WaitForSeconds(time);

        // Toggles the collider only if the brick still has a BoxCollider2D after the wait.
        if (brick.GetComponent<BoxCollider2D>() != null)
        {
            brick.GetComponent<BoxCollider2D>().isTrigger = flag;
        }

    }
}
