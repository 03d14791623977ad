/*
 * Shows a charge level as sprite alpha, from transparent at 0 to opaque at 1, with ease-in-quad.
 */
using Beldaria.Tweening;
using Beldaria.Tweening.Tweens;
using static Beldaria.Utility.Easing;
using UnityEngine;

namespace ProjectSwing.Enemies.EnemyBehaviours
{
    public class ChargeIndicator : MonoBehaviour
    {
        private SpriteAlphaTween _tween;

        private void Awake()
        {
            _tween = new SpriteAlphaTween()
                    .WithTarget(GetComponent<SpriteRenderer>())
                    .From(0)
                    .To(1)
                    .WithEasing(EasingMethods.EaseInQuad);
            // Starts fully transparent.
            _tween.SnapToStart();
        }

        public void SetCharge(float amount)
        {
            // The charge value is passed straight to the tween, so the tween never runs over time
            // on its own; callers set its level.
            _tween.Update(amount);
        }
    }
}
