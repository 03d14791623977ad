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

        private void OnTriggerEnter2D(Collider2D other)
        {
            var player = other.GetComponentInParent<PlayerMain>();
            if (player != null)
            {
                // Parents to the player so the box follows while shrinking to the player's centre.
                transform.parent = player.transform;
                // Fired once the box is taken; a second trigger before it is destroyed would fire
                // it again.
                D.gameEvents.InvokeTookCereal();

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
