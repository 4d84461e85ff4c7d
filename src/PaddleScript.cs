/*
 * Moves a paddle sideways under the first touch and keeps it between two block transforms at its
 * starting height. While GameManager's state is Playing, NONE or PreWin, Update follows the touch
 * and then clamps x using half the collider width. Collisions and triggers are passed to
 * GameManager.PaddleCollider. The size methods tween the child paddle's scale with DOTween but set
 * the BoxCollider2D size at once, so the clamp uses the new width from the next frame while the
 * visual is still animating.
 */
using UnityEngine;
using DG.Tweening;

public class PaddleScript : MonoBehaviour
{

    [SerializeField] private Transform _leftBlockTransform;
    [SerializeField] private Transform _rightBLockTransform;
    [SerializeField] private GameObject paddle;
    float _scaleX;

    [Header("[Paddle Size]")]
    [SerializeField] Vector2 paddleXLargeSize = new Vector2(1.2f, 3.5f);
    [SerializeField] Vector2 paddleLargeSize = new Vector2(0.8f,3);
    [SerializeField] Vector2 paddleRegularSize = new Vector2(0.55f,2.6f);

    [Header("[Collider Size]")]
    [SerializeField] Vector2 colliderXLargeSize = new Vector2(2.6f,0.2f);
    [SerializeField] Vector2 colliderLargeSize = new Vector2(1.75f,0.1f);
    [SerializeField] Vector2 colliderRegularSize = new Vector2(1.2f,0.1f);

    public float Speed = 15;

    Vector3 _startPos;

    #region FingerLogic
    Vector2 _leftFingerPos;
    Vector2 _leftFingerLastPos;
    Vector2 _leftFingerMovedBy;
    double _slideMagnitudeX, _slideMagnitudeY;
    #endregion

    Vector3 _pos;

    BoxCollider2D collider;

    void Start()
    {
        _scaleX = transform.localScale.x - 1;
        _startPos = transform.localPosition;
        collider = GetComponent<BoxCollider2D>();
    }
    void Update()
    {
        if(GameManager.Instance.CurrentGameState == GameManager.GameState.Playing || GameManager.Instance.CurrentGameState == GameManager.GameState.NONE || GameManager.Instance.CurrentGameState == GameManager.GameState.PreWin)
        {
            TouchInput();
        }

        // Half of this width keeps both edges inside the blocks; with width 1.2 and blocks at -3
        // and 3, x is clamped to the range -2.4 to 2.4.
        _scaleX = collider.size.x;

        var _occupiedX = Mathf.Clamp(transform.position.x, _leftBlockTransform.position.x + _scaleX / 2, _rightBLockTransform.position.x - _scaleX / 2);

        // y is reset every frame, so the y of 0 written by the input methods never sticks.
        transform.position = new Vector3(_occupiedX, _startPos.y, transform.position.z);
    }

    void MouseInput()
    {
        Vector3 _mousePositionOnWorld = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, 0, 10));

        transform.position = Vector3.Lerp(transform.position, new Vector3(_mousePositionOnWorld.x, 0, 0), 0.35f);
    }

    void TouchInput()
    {
        if (Input.touchCount > 0)
        {
            Touch _paddleTouch = Input.GetTouch(0);

            if (_paddleTouch.phase == TouchPhase.Stationary || _paddleTouch.phase == TouchPhase.Moved)
            {
                // The z of 10 is the depth passed to ScreenToWorldPoint, and only the resulting x
                // is used.
                Vector3 _mousePositionOnWorld = Camera.main.ScreenToWorldPoint(new Vector3(_paddleTouch.position.x, 0, 10));
                // Each frame covers 35% of the remaining gap, so a paddle at 0 with the finger at
                // 2 moves to 0.7.
                transform.position = Vector3.Lerp(transform.position, new Vector3(_mousePositionOnWorld.x, 0, 0), 0.35f);
            }
        }
    }

    void KeyboardInput()
    {
        var _keyA = Input.GetAxis("Horizontal");
        if (_keyA != 0)
        {
            _keyA = Input.GetAxis("Horizontal");

            // Strong input is replaced by a fixed 0.5 or -0.5, and weaker values are kept as they
            // are, so 0.3 stays 0.3.
            if (_keyA > 0.4)
            {
                _keyA = 0.5f;
            }
            else if (_keyA < -0.3)
            {
                _keyA = -0.5f;
            }

            transform.Translate(new Vector2(_keyA * Speed * Time.deltaTime, 0));
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        GameManager.Instance.PaddleCollider(other.gameObject);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        GameManager.Instance.PaddleCollider(other.gameObject);
    }

    public void PaddleLarge(float time = 0.8f)
    {
        // During a scale tween the x is not yet the regular value, so a call made then goes to
        // extra large.
        if (paddle.transform.localScale.x == paddleRegularSize.x)
        {
            paddle.transform.DOScale(paddleLargeSize, time).SetEase(Ease.OutBounce);

            // Fetches the collider here in case this runs before Start has cached it.
            if(collider == null)
            {
                collider = GetComponent<BoxCollider2D>();
            }

            collider.size = colliderLargeSize;
            Debug.Log("PaddleLarge " + paddle.transform.localScale.x + "   " + paddleLargeSize.x);
        }
        else
        {
            Debug.Log("PaddleLarge xxxxx");

            PaddleExtraLarge();

        }
    }

    public void PaddleExtraLarge()
    {
        if (collider == null)
        {
            collider = GetComponent<BoxCollider2D>();
        }

        paddle.transform.DOScale(paddleXLargeSize, 0.8f).SetEase(Ease.OutBounce);
        collider.size = colliderXLargeSize;
    }

    public void PaddleRegular()
    {
        paddle.transform.DOScale(paddleRegularSize, 0.6f).SetEase(Ease.InBounce);
        collider.size = colliderRegularSize;
    }
}
