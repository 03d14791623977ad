/*
 * Makes an enemy drop off the bottom of the screen and then become hidden. When the state changes
 * to FlyingAway, the collider is disabled and a position tween carries the enemy below the
 * camera's lower edge. The tween's end listener sets a flag that OnUpdate turns into Hidden on the
 * next update, and until then the body is kept upright.
 */
using Beldaria.Beldaria_Plugins.TweeningSystem._Core.Tweens;
using Beldaria.Plugins.EngineExtensions;
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using UnityEngine;

namespace ProjectSwing.Enemies.EnemyBehaviours
{
    public class FlyingAwayBehaviour : EnemyBehaviour
    {
        public const float FLY_OUT_DURATION = 2f;
        private const float FLY_OUT_AMOUNT = 10f;
        private Camera _mainCamera;

        private bool _changeToHidden;
        private KeepUpright _keepUpright;

        protected override void NormalAwake()
        {
            _keepUpright = GetComponent<KeepUpright>();
            _mainCamera = Camera.main;
        }

        public override State OnUpdate()
        {
            if (_changeToHidden)
            {
                return State.Hidden;
            }

            _keepUpright.Move();

            return State.FlyingAway;
        }

        public override void OnChangedState(State prevState, State newState)
        {
            if (newState == State.FlyingAway)
            {
                _changeToHidden = false;

                // Disabled for the whole flight; HiddenBehaviour's Respawn enables it again.
                GetComponent<Collider2D>().enabled = false;

                // Example: a camera at y 20 with size 10 has its bottom edge at 10; an enemy at y
                // 14 is 4 above it, so it drops 4 + 10 = 14 units and ends 10 below the edge. The
                // clamp means an enemy already below the edge still drops exactly FLY_OUT_AMOUNT.
                float distanceFromBounds = transform.position.y -
                                           (_mainCamera.transform.position.y - _mainCamera.orthographicSize);
                distanceFromBounds = Mathf.Max(0, distanceFromBounds);

                new PosTween().WithTarget(transform).From(transform.position)
                    .To(transform.position + Vector3.down * (distanceFromBounds + FLY_OUT_AMOUNT))
                    .InDuration(FLY_OUT_DURATION)
                    .WithEasing(Easing.EaseInBack)
                    .WithOnEndListener(() => { _changeToHidden = true; }).Run(this);
            }
        }
    }
}
