/*
 * A connection point that disappears when detached and comes back after a delay. Attaching starts
 * an endless shake of _shakeTransform around its start position. Detaching plays a sound, hides
 * the object, spawns particles, schedules a reset seven seconds later and raises the exploded
 * event. Reset cancels any pending respawn, puts the shake transform back and reactivates the
 * object. It runs at awake, on each player respawn and from the scheduled callback, which also
 * grows the object back from zero scale.
 */
using System.Collections;
using JetBrains.Annotations;
using Beldaria.Audio;
using Beldaria.Logging;
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using ProjectSwing.Initialization;
using UnityEngine;

namespace ProjectSwing
{
    public class DespawningPoint : DependentMonoBehaviour, IAttachListener
    {
        /// <summary>
        /// Seconds between Detached and the scheduled Reset.
        /// </summary>
        private const float DURATION_BEFORE_REAPPEAR = 7;
        /// <summary>
        /// Each shake target lies between these two distances from _startPos, in a random direction
        /// in the XY plane.
        /// </summary>
        private const float MIN_SHAKE_DIST = 0.1f;
        private const float MAX_SHAKE_DIST = 0.2f;
        private const float SINGLE_SHAKE_DURATION = 0.1f;

        private static readonly EasingMethod SHAKE_EASING = EasingMethods.EaseOutQuad;

        [SerializeField]
        private Transform _shakeTransform;

        [SerializeField]
        private GameObject _despawnParticlesPrefab;

        private Vector3 _startPos;
        private Coroutine _resetCoroutine;
        private LocalScaleTween _scaleTween;

        protected override void DelayedAwake()
        {
            // Built once and reused: it grows localScale from zero to the scale the object had at
            // awake, over half a second, with time scale. Because DelayedOnEnable snaps it to the
            // end, an ordinary enable shows full scale, and only the scheduled reset plays the
            // grow animation.
            _scaleTween = new LocalScaleTween()
                         .WithTarget(transform)
                         .From(Vector3.zero)
                         .To(transform.localScale)
                         .InDuration(0.5f)
                         .WithEasing(EasingMethods.EaseOutSine)
                         .UsingTimeScale();

            // Captured once at awake. Every shake target and every reset is measured from this
            // position.
            _startPos = _shakeTransform.position;
            Reset();
            // Removed again in OnDestroyedAfterAwake, so a destroyed point is not reset by later
            // respawns.
            D.gameEvents.playerRespawned += Reset;
        }

        protected override void DelayedOnEnable()
        {
            _scaleTween.SnapToEnd();
        }

        protected override void OnDestroyedAfterAwake()
        {
            CancelPendingRespawn();
            D.gameEvents.playerRespawned -= Reset;
        }

        private void Reset()
        {
            CancelPendingRespawn();
            _shakeTransform.position = _startPos;
            // Reactivating here is what brings the object back after Detached hid it.
            gameObject.SetActive(true);
        }

        public void Attached()
        {
            // Deactivating the object in Detached ends this coroutine, because Unity stops
            // coroutines on a GameObject that becomes inactive.
            StartCoroutine(Shake());
        }

        [UsedImplicitly]
        private IEnumerator Shake()
        {
            // Each pass picks a new target around _startPos and moves there from wherever the
            // transform is now. For example, an offset of (0.12, -0.05) puts the target 0.12 to
            // the right of the start and 0.05 below it.
            while (true)
            {
                var randDir = Random.insideUnitCircle.normalized;
                var randDist = Random.Range(MIN_SHAKE_DIST, MAX_SHAKE_DIST);
                var offset = randDir * randDist;

                var fromPos = _shakeTransform.position;
                // The offset's z is zero, so the shake stays at the depth of the start position.
                var shakePos = _startPos + new Vector3(offset.x, offset.y, 0f);

                yield return new Interpolator(f =>
                               {
                                   _shakeTransform.position = Vector3.Lerp(fromPos, shakePos, f);
                               })
                           {
                               duration = SINGLE_SHAKE_DURATION,
                               easingMethod = SHAKE_EASING,
                               useTimeScale = true,
                           }.Interpolate();
            }
        }

        public void Detached()
        {
            // Stops a second detach while the point is hidden from replaying the sound, spawning
            // more particles and scheduling a second reset.
            if (!gameObject.activeInHierarchy)
            {
                Log.Error("Detach called on inactive DespawningPoint");
                return;
            }

            Sounds.Mine.Play();

            gameObject.SetActive(false);

            // Particles spawn at the shake position moved 5 units along +z, use the prefab's own
            // rotation, and are destroyed after 5 seconds.
            var particlesObject = Instantiate(_despawnParticlesPrefab, _shakeTransform.position + Vector3.forward * 5, _despawnParticlesPrefab.transform.rotation);
            Destroy(particlesObject, 5);

            // CoroutineRunner runs the reset rather than this component, because this object has
            // just been deactivated and could not run a coroutine of its own.
            ScheduleReset();

            D.gameEvents.InvokeConnectionPointExploded(this);
        }

        private void ScheduleReset()
        {
            _resetCoroutine = CoroutineRunner.RunAfter(() =>
                                                       {
                                                           Reset();
                                                           // Reset reactivates the object, but an inactive
                                                           // parent can still keep it inactive in the
                                                           // hierarchy, so the grow tween runs only when the
                                                           // object is really active.
                                                           if (gameObject.activeInHierarchy)
                                                           {
                                                               _scaleTween.Run(this);
                                                           }
                                                       }, DURATION_BEFORE_REAPPEAR);
        }

        private void CancelPendingRespawn()
        {
            CoroutineRunner.Stop(_resetCoroutine);
        }
    }
}
