/*
 * Floats the object 0.2 units up and down along its own up axis, around where it sits at
 * DelayedAwake. The tween ping-pongs over one second with sine easing and runs as a coroutine
 * until gameStarted stops it.
 */
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using ProjectSwing.Initialization;
using UnityEngine;

namespace ProjectSwing.Player {
    public class PlayerIdle : DependentMonoBehaviour {

        private Coroutine _moveCoroutine;

        protected override void DelayedAwake() {
            _moveCoroutine = new PosTween()
                .WithTarget(transform)
                .From(transform.position + transform.up * 0.2f)
                .To(transform.position - transform.up * 0.2f)
                .WithEasing(Easing.EaseInOutSine)
                .WithPlayMode(Beldaria.PlayMode.PingPong)
                .InDuration(1)
                .Run(this);

            D.gameEvents.gameStarted += StopMovement;
        }

        protected override void OnDestroyedAfterAwake() {
            D.gameEvents.gameStarted -= StopMovement;
        }

        private void StopMovement() {
            // Stops the tween wherever it is at that moment; nothing moves the object back to its
            // centre.
            StopCoroutine(_moveCoroutine);
        }
    }
}
