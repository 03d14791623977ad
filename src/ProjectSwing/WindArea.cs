/*
 * Pushes the player along the area's up axis while inside its trigger. The push strength follows a
 * curve over the player's distance from a bottom point and fades after the first second inside.
 * Entering resets the fade and, for directed areas, records whether the player was moving along
 * up; a player entering against that direction gets no push until re-entering.
 */
using ProjectSwing.Player;
using UnityEngine;

namespace ProjectSwing
{
    /// <summary>
    /// Make the player more affected by wind.
    /// </summary>
    public class WindArea : MonoBehaviour
    {
        [SerializeField]
        private float _maxEffect = default;

        [SerializeField]
        private AnimationCurve _effectCurve = default;

        [SerializeField]
        private bool _directed = default;

        [SerializeField]
        private Transform _topPoint = default;

        private float _maxDist, _effectMultiplier, _timeEntered;
        private bool _enteredCorrectly;
        private Vector3 _bottomPoint;

        private const float REDUCE_EFFECT_RATE = 0.25f; // Percentage per second
        private const float START_REDUCING_TIME = 1f;
        private const float FORCE_MULTIPLIER = 0.007f;

        // --

        private void Awake()
        {
            // Mirrors the top point through the area's position: position (0,0) and top (0,3) give
            // bottom (0,-3) and a _maxDist of 6.
            _bottomPoint = transform.position - (_topPoint.position - transform.position);
            _maxDist = (_topPoint.position - _bottomPoint).magnitude;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!HasPlayer(other.gameObject)) { return; }

            if (_directed)
            {
                var vel = other.GetComponent<Rigidbody2D>().velocity;
                var dot = Vector2.Dot(vel, transform.up);

                _enteredCorrectly = dot > 0;
            }

            _effectMultiplier = 1f;
            _timeEntered = Time.time;
        }

        private bool HasPlayer(GameObject go)
        {
            return go.GetComponent<PlayerMain>() != null;
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            if (!HasPlayer(other.gameObject)) { return; }

            if (_directed && !_enteredCorrectly) { return; }

            var playerRidgid = other.GetComponent<Rigidbody2D>();

            // Calculate the current distance percentage
            var currentDist = Vector3.Distance(_bottomPoint, playerRidgid.transform.position);
            // 0 at the bottom, 0.5 at the centre, 1 at the top; a player farther than _maxDist
            // from the bottom gives a value above 1, so the curve may be sampled past that point.
            var currentDistPercent = currentDist / _maxDist;

            // Get the calculated force
            var forceMultiplier = _effectCurve.Evaluate(currentDistPercent);

            // Calculate the total force, with max effect & a reduction multiplier
            var force = forceMultiplier * _maxEffect * _effectMultiplier * FORCE_MULTIPLIER;

            playerRidgid.AddForce(transform.up * force, ForceMode2D.Impulse);

            // Reduce effect over time
            if (Time.time > _timeEntered + START_REDUCING_TIME)
            {
                // Subtracts 0.25 × fixedDeltaTime on each call, so with one call per physics step
                // the push falls from full to zero about 4 seconds after the first second.
                _effectMultiplier = Mathf.Max(0f, _effectMultiplier - Time.fixedDeltaTime * REDUCE_EFFECT_RATE);
            }
        }
    }
}
