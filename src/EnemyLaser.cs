/*
 * Draws an enemy's laser beam along the object's right direction until it reaches whatever a
 * forward line cast hits, then fades it out. Shoot is a coroutine that resets and shows the three
 * child transforms, sets the growing flag and waits; FixedUpdate grows the beam each physics step
 * while that flag is set and clears it on timeout or contact. The cast is repeated every step, so
 * the beam follows a moving target. When the hit collider carries PlayerMain, slow motion fires
 * once as the tip nears and a life is taken when it arrives. Once the flag clears, Shoot runs the
 * alpha fade and hides the children.
 */
using Beldaria.Audio;
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using ProjectSwing;
using ProjectSwing.Enemies.EnemyBehaviours;
using ProjectSwing.Player;
using UnityEngine;

public class EnemyLaser : MonoBehaviour
{
    [SerializeField] private Transform _startTarget;
    [SerializeField] private Transform _scaleTarget;
    [SerializeField] private Transform _moveTarget;

    /// <summary>
    /// Caps growth time; at MOVE_SPEED 150 units per second the beam can grow about 75 units before
    /// it stops without reaching anything.
    /// </summary>
    private const float SHOT_DURATION = 0.5f;
    private const float FADE_DURATION = 0.25f;
    private const float MOVE_SPEED = 150f;
    /// <summary>
    /// Remaining gap between tip and target below which the beam counts as having arrived.
    /// </summary>
    private const float KILL_THRESHOLD = 0.2f;
    private const float SLOW_MO_THRESHOLD = 15f;
    /// <summary>
    /// The target point is placed this far past the contact point, so the beam visibly reaches into
    /// the hit collider.
    /// </summary>
    private const float TARGET_PENETRATION = 2f;

    private SpriteAlphaTween _fadeTween;
    private float _growStartTime;
    private bool _isGrowing;
    /// <summary>
    /// Current beam length in local units along x; UpdateScale writes it to both the tip position
    /// and the body's x scale.
    /// </summary>
    private float _magnitude;
    private bool _triggeredSlowMo;

    /// <summary>
    /// The children are deactivated before the SpriteRenderer lookup, so the includeInactive
    /// argument of true is what lets the fade tween find them.
    /// </summary>
    private void Awake()
    {
        _startTarget.gameObject.SetActive(false);
        _moveTarget.gameObject.SetActive(false);
        _scaleTarget.gameObject.SetActive(false);

        _fadeTween = new SpriteAlphaTween()
            .WithTargets(GetComponentsInChildren<SpriteRenderer>(true))
            .From(1f)
            .To(0f)
            .InDuration(FADE_DURATION)
            .WithEasing(Easing.EaseOutSine);
    }

    public System.Collections.IEnumerator Shoot()
    {
        _triggeredSlowMo = false;
        _magnitude = 0f;
        // Restores full alpha so a beam faded by the previous shot is visible again.
        _fadeTween.SnapToStart();

        _startTarget.gameObject.SetActive(true);
        _scaleTarget.gameObject.SetActive(true);
        _moveTarget.gameObject.SetActive(true);

        Sounds.EnemyWeapon.Play();

        _isGrowing = true;
        _growStartTime = Time.time;
        // Shows the beam at zero length before the first physics step.
        UpdateScale();

        // Growth is driven by FixedUpdate; this loop only waits and exits on the first frame after
        // the flag clears.
        while (_isGrowing)
        {
            yield return null;
        }

        yield return _fadeTween.Run();

        _startTarget.gameObject.SetActive(false);
        _scaleTarget.gameObject.SetActive(false);
        _moveTarget.gameObject.SetActive(false);
    }

    private void FixedUpdate()
    {
        if (!_isGrowing)
        {
            return;
        }

        // Timeout only clears the flag; the rest of this step still runs, so the final step can
        // still hit.
        if (Time.time >= _growStartTime + SHOT_DURATION)
        {
            _isGrowing = false;
        }

        PlayerMain player;
        Vector3 target = GetTarget(out player);
        float targetMagnitude = Vector2.Distance(transform.position, target);

        // Growth is clamped to the current target distance so the beam never overshoots: with a
        // fixed step of 0.02 it grows 3 units per step, so for a target 10 units away it goes 3,
        // 6, 9, then is clamped to 10.
        _magnitude = Mathf.Min(targetMagnitude, _magnitude + MOVE_SPEED * Time.fixedDeltaTime);
        UpdateScale();

        bool hasPlayer = player != null;

        // Fires at most once per shot, since Shoot resets the flag, and only when the hit collider
        // has PlayerMain and the tip is within 15 units of the target.
        if (!_triggeredSlowMo && targetMagnitude - _magnitude < SLOW_MO_THRESHOLD && hasPlayer)
        {
            D.slowMotion.TriggerSlowMotion();
            _triggeredSlowMo = true;
        }

        // Because of the clamp above, the gap reaches zero once the beam catches up with a hit
        // point, which ends the shot early whether or not the player was hit.
        if (targetMagnitude - _magnitude < KILL_THRESHOLD)
        {
            if (hasPlayer)
            {
                player.LoseLife(DeathSource.Enemy);
                CoroutineRunner.RunAfter(() => Sounds.EnemyLaugh.Play(), 0.5f);
            }

            // Max ensures the beam is drawn at least to the target point.
            _magnitude = Mathf.Max(targetMagnitude, _magnitude);
            UpdateScale();
            _isGrowing = false;
        }
    }
    /// <summary>
    /// Moves the tip to the beam length along local x and stretches the body's x scale to the same
    /// value.
    /// </summary>
    private void UpdateScale()
    {
        _moveTarget.localPosition = Vector3.right * _magnitude;
        _scaleTarget.localScale = new Vector3(_magnitude, 1f, 1f);
    }

    /// <summary>
    /// Casts 1000 units along right on every layer except Enemy. On a hit it returns a point
    /// TARGET_PENETRATION past the contact, along with the collider's PlayerMain, which may be
    /// null; with no hit it returns the cast's end point and a null player.
    /// </summary>
    private Vector3 GetTarget(out PlayerMain player)
    {
        RaycastHit2D rayCastHit = Physics2D.Linecast(transform.position,
            transform.position + transform.right * 1000f,
            ~LayerMask.GetMask("Enemy"));
        if (rayCastHit.collider)
        {
            player = rayCastHit.collider.GetComponent<PlayerMain>();
            return rayCastHit.point + (Vector2) transform.right * TARGET_PENETRATION;
        }

        player = null;
        return transform.position + transform.right * 1000f;
    }
}
