/*
 * Shows a ring of star sprites circling the object for a short time after a hard player collision.
 * DelayedAwake spawns the stars, subscribes to playerCollided and hides the object.
 * OnPlayerCollided reactivates it and sets a hide deadline. DelayedUpdate deactivates the object
 * once that deadline passes and moves each star around a circle seen edge-on, switching its
 * sorting order to fake depth.
 */
using Beldaria.Utility;
using ProjectSwing.Initialization;
using UnityEngine;

namespace ProjectSwing.Player {
    public class ImpactStars : DependentMonoBehaviour {

        /// <summary>
        /// A collision force must be strictly above 16; PlayerCollisionHandler raises this event
        /// with the contact normal dotted with the relative velocity.
        /// </summary>
        private const float IMPACT_FORCE_THRESHOLD = 16f;
        private const float SHOW_DURATION = 2f;
    
        private const float SPEED = 4f;

        [SerializeField] private int _numStars = 5;
        [SerializeField] private float _moveAmount = 1.8f;
        [SerializeField] private GameObject _starPrefab;

        int SORTING_ORDER_TOP = 500;
        int SORTING_ORDER_BOTTOM = -200;

        private SpriteRenderer[] _stars;

        float _hideTime;

        protected override void DelayedAwake() {
            _stars = new SpriteRenderer[_numStars];

            for(int i = 0; i < _numStars; ++i) {
                GameObject starGO = Instantiate(_starPrefab, transform);
                _stars[i] = starGO.GetComponent<SpriteRenderer>();
            }

            D.gameEvents.playerCollided += OnPlayerCollided;

            // Starts hidden; the subscription made above lets OnPlayerCollided reactivate it.
            gameObject.SetActive(false);
        }

        protected override void OnDestroyedAfterAwake() {
            D.gameEvents.playerCollided -= OnPlayerCollided;
        }

        private void OnPlayerCollided(float impactForce) {
            if(impactForce > IMPACT_FORCE_THRESHOLD) {
                gameObject.SetActive(true);
                // Each hard hit pushes the deadline back, so the stars stay visible until 2 s
                // after the latest hit.
                _hideTime = Time.time + SHOW_DURATION;
            }
        }

        protected override void DelayedUpdate() {
            if(Time.time > _hideTime) {
                gameObject.SetActive(false);
            }

            for(int i = 0; i < _stars.Length; ++i) {
                // Stars are spaced evenly around the circle: with 5 stars they sit 2π/5 ≈ 1.257
                // rad apart.
                float startAngle = i * ((2 * Mathf.PI) / _stars.Length);
                float theta = (Time.time * SPEED) + startAngle;

                float x = Mathf.Cos(theta) * _moveAmount;
                // Only x is applied to the position; z is the depth half of the circle and puts a
                // star behind (order -200) when negative or in front (order 500) otherwise.
                float z = Mathf.Sin(theta);

                _stars[i].sortingOrder = (z < 0f) ? SORTING_ORDER_BOTTOM : SORTING_ORDER_TOP;
                _stars[i].transform.SetLocalPosX(x);
            }
        }

    }
}
