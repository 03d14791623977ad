/*
 * A pickup: when any collider under a PlayerMain enters its trigger, the box parents itself to the
 * player, raises the took-cereal event, and shrinks into the player's origin before destroying
 * itself.
 */
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using ProjectSwing.Player;
using UnityEngine;

namespace ProjectSwing.Enemies
{
    public class CerealBox : MonoBehaviour
    {
        private static readonly EasingMethod DisappearEasing = EasingMethods.EaseInExpo;

        private const float DISAPPEAR_DURATION = 2f;

        private bool _taken;

        private void OnTriggerEnter2D(Collider2D other)
        {
            var player = other.GetComponentInParent<PlayerMain>();
            if (player != null && !_taken)
            {
                _taken = true;
                // Reparenting first puts the tweens below in the player's local space, so the box
                // follows the player while it slides to the player's origin.
                transform.parent = player.transform;
                // Fired once, when the box is taken; later triggers while it disappears are ignored.
                D.gameEvents.InvokeTookCereal();

                // Position and scale tweens share the same duration and easing, so the box reaches
                // the origin just as it reaches zero size. Only the scale tween destroys the
                // object when it ends.
                new LocalPosTween()
                   .WithTarget(transform).From(transform.localPosition).To(Vector3.zero)
                   .InDuration(DISAPPEAR_DURATION)
                   .WithEasing(DisappearEasing)
                   .UsingTimeScale()
                   .Run(this);

                new LocalScaleTween()
                   .WithTarget(transform).From(transform.localScale).To(Vector3.zero)
                   .InDuration(DISAPPEAR_DURATION)
                   .WithEasing(DisappearEasing)
                   .WithOnEndListener(() => Destroy(gameObject))
                   .UsingTimeScale()
                   .Run(this);
            }
        }
    }
}
