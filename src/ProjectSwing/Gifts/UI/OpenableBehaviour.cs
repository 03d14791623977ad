/*
 * Animates a gift object. Spawn starts the entry-then-idle sound and flies the object from where
 * it is to a target, using curve-eased X and Y tweens while a tilt settles to upright.
 * SpeedupSpawn speeds those tweens up, and SnapToSpawn jumps straight to the target. Shake loops
 * short random jitters around the position it started at, growing wider over three seconds. Squash
 * stretches the scale and raises _shakeMultiplier from 1 to 3, which makes a running Shake faster
 * and wider, and then restores the scale. FlyOut tilts the object, moves it to a point and
 * destroys the GameObject a second later.
 */
using System.Collections;
using System.Collections.Generic;
using Beldaria.Audio;
using Beldaria.Tweening;
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using ProjectSwing.Initialization;
using ProjectSwing.Sound;
using UnityEngine;

namespace ProjectSwing.Gifts.UI
{
	public class OpenableBehaviour : DependentMonoBehaviour
	{
		/// <summary>
		/// This factor is passed to Speedup on every tween of the current spawn.
		/// </summary>
		private const float SKIP_SPAWN_SPEEDUP = 6f;
		/// <summary>
		/// Real-time length of one shake step at multiplier 1; the step time is divided by
		/// _shakeMultiplier.
		/// </summary>
		private const float SINGLE_SHAKE_DURATION = 0.03f;
		/// <summary>
		/// Shake time over which the jitter range eases from the start distances to the end
		/// distances.
		/// </summary>
		private const float SHAKE_DURATION = 3f;
		private static readonly EasingMethod ShakeEasing = EaseOutQuad;
		private static readonly EasingMethod IncreaseShakeEasing = EaseInQuart;

		/// <summary>
		/// Written by SquashCoroutine, which ramps it from 1 to 3, and read by ShakeCoroutine on
		/// every step.
		/// </summary>
		private float _shakeMultiplier = 1f;

		private SequentialSound _enterSound;

		[SerializeField]
		private float _flyInDuration = 2f;
		[SerializeField]
		private AnimationCurve _flyInXCurve;
		[SerializeField]
		private AnimationCurve _flyInYCurve;

		[SerializeField]
		private float _squashAmount = 0.3f;
		[SerializeField]
		private float _squashShrinkDuration = 0.6f;
		[SerializeField]
		private float _squashExpandDuration = 0.2f;
		[SerializeField]
		private float _squashPause = 0.2f;
		/// <summary>
		/// Distance ranges for shake offsets: the start pair applies at t = 0, the end pair at t =
		/// 1.
		/// </summary>
		[SerializeField]
		private float _minShakeDistStart = 0.05f;
		[SerializeField]
		private float _maxShakeDistStart = 0.1f;
		[SerializeField]
		private float _minShakeDistEnd = 0.1f;
		[SerializeField]
		private float _maxShakeDistEnd = 0.15f;

		/// <summary>
		/// Holds the tweens of the latest Spawn so SpeedupSpawn can reach them, and is cleared at
		/// the start of each Spawn.
		/// </summary>
		private List<IBaseTween> _currentSpawnTweens = new List<IBaseTween>();

		/// <summary>
		/// With the defaults this is 0.6 + 0.2 + 0.2 = 1 second, which matches SquashCoroutine's
		/// run time of 0.8 s ramp plus 0.2 s expand.
		/// </summary>
		public float squashDuration => _squashShrinkDuration + _squashExpandDuration + _squashPause;

		public Coroutine FlyOut(Vector3 targetPos)
		{
			return StartCoroutine(FlyOutCoroutine(targetPos));
		}

		protected override void NormalOnDestroy()
		{
			_enterSound.Stop();
		}

		private IEnumerator FlyOutCoroutine(Vector3 targetPos)
		{
			// The tilt is not awaited, so it runs alongside the move. Its angle of 25–45° takes
			// the opposite sign of target x, and both tweens use half of _flyInDuration, which is
			// 1 s by default.
			new LocalRotationTween()
				.WithTarget(transform)
				.From(Quaternion.identity)
				.To(Quaternion.Euler(0, 0, Random.Range(25f, 45f) * -targetPos.x.Sign()))
				.InDuration(_flyInDuration / 2f)
				.WithEasing(EaseInSine)
				.Run(this);

			yield return new PosTween()
				.WithTarget(transform)
				.From(transform.position)
				.To(targetPos)
				.InDuration(_flyInDuration / 2f)
				.WithEasing(EaseInSine)
				.Run(this);

			// Real-time wait, so time scale does not delay the destroy.
			yield return new WaitForSecondsRealtime(1f);

			Destroy(gameObject);
		}

		public Coroutine Spawn(Vector3 targetPos)
		{
			_enterSound = new SequentialSound(0f,
				Sounds.GiftEntry,
				Sounds.GiftIdle);
			_enterSound.Play();


			// Cleared before SpawnCoroutine adds the new tweens, so a later SpeedupSpawn only
			// affects the current spawn.
			_currentSpawnTweens.Clear();
			return StartCoroutine(SpawnCoroutine(targetPos));
		}

		public void SpeedupSpawn()
		{
			foreach(var spawnTween in _currentSpawnTweens)
			{
				spawnTween.Speedup(SKIP_SPAWN_SPEEDUP);
			}
		}

		private IEnumerator SpawnCoroutine(Vector3 targetPos)
		{
			// The object starts tilted 25–45° toward the side of its current x and straightens
			// over the full fly-in. The rotation is eased by the X curve.
			var rotationTween = new LocalRotationTween()
				.WithTarget(transform)
				.From(Quaternion.Euler(0, 0, Random.Range(25f, 45f) * transform.position.x.Sign()))
				.To(Quaternion.identity)
				.InDuration(_flyInDuration)
				.WithEasing(FromAnimationCurve(_flyInXCurve));

			var xTween = new ActionTween()
				.WithTarget((x) => transform.SetPosX(x))
				.From(transform.position.x)
				.To(targetPos.x)
				.InDuration(_flyInDuration)
				.WithEasing(FromAnimationCurve(_flyInXCurve));
			
			var yTween = new ActionTween()
				.WithTarget((y) => transform.SetPosY(y))
				.From(transform.position.y)
				.To(targetPos.y)
				.InDuration(_flyInDuration)
				.WithEasing(FromAnimationCurve(_flyInYCurve));

			_currentSpawnTweens.Add(rotationTween);
			_currentSpawnTweens.Add(xTween);
			_currentSpawnTweens.Add(yTween);
			rotationTween.Run(this);
			xTween.Run(this);
			// Only the Y tween is awaited. All three tweens share one duration and the same
			// speedup, so they finish together.
			yield return yTween.Run(this);
		}

		public void SnapToSpawn(Vector3 targetPos)
		{
			// This stops every coroutine started on this component, which ends SpawnCoroutine
			// before the pose is set directly.
			StopAllCoroutines();
			transform.SetPosXY(targetPos);
			transform.localRotation = Quaternion.identity;
		}

		public Coroutine Shake()
		{
			return StartCoroutine(ShakeCoroutine());
		}

		private IEnumerator ShakeCoroutine()
		{
			float currentTime = 0f;
			Vector3 startPos = transform.position;

			while (true)
			{
				// Each step adds 0.03 / multiplier, so the ramp to SHAKE_DURATION always takes 100
				// steps. That is 3 s of real time at multiplier 1, or 1 s at multiplier 3.
				currentTime += SINGLE_SHAKE_DURATION / _shakeMultiplier;

				float t = Mathf.Clamp01(currentTime / SHAKE_DURATION);
				float minShakeDist = IncreaseShakeEasing(_minShakeDistStart, _minShakeDistEnd, t);
				float maxShakeDist = IncreaseShakeEasing(_maxShakeDistStart, _maxShakeDistEnd, t);
				// The offset is a random unit direction times a distance drawn between min and
				// max, times the multiplier. At t = 0 and m = 1 that is 0.05–0.1; at t = 1 and m =
				// 3 it is 0.3–0.45.
				Vector2 shakePos = Random.insideUnitCircle.normalized * Random.Range(minShakeDist, maxShakeDist) * _shakeMultiplier;

				var fromPos = transform.position;
				// Offsets are measured from startPos rather than the current position, so the
				// jitter stays centred where Shake began.
				var shakePos3 = startPos + new Vector3(shakePos.x, shakePos.y, 0);
				yield return new Interpolator(f => transform.position = Vector3.Lerp(fromPos, shakePos3, f))
				{
					duration = SINGLE_SHAKE_DURATION / _shakeMultiplier,
					easingMethod = ShakeEasing,
					useTimeScale = false,
				}.Interpolate();
			}
		}

		public Coroutine Squash()
		{
			return StartCoroutine(SquashCoroutine());
		}

		private IEnumerator SquashCoroutine()
		{
			// Captured first so the final line can restore the exact starting scale.
			var originalScale = transform.localScale;
			// In the shrink phase X widens and Y narrows by _squashAmount; with the default 0.3
			// that gives x1.3 and y0.7, eased out over 0.6 s.
			var xTween = new ActionTween()
				.WithTarget(x => transform.SetLocalScaleX(x))
				.From(originalScale.x)
				.To(originalScale.x * (1f + _squashAmount))
				.InDuration(_squashShrinkDuration)
				.WithEasing(EaseOutExpo);
			var yTween = new ActionTween()
				.WithTarget(y => transform.SetLocalScaleY(y))
				.From(originalScale.y)
				.To(originalScale.y * (1f - _squashAmount))
				.InDuration(_squashShrinkDuration)
				.WithEasing(EaseOutExpo);

			xTween.Run(this);
			yTween.Run(this);

			// Ramps the shake multiplier from 1 to 3 over shrink plus pause. Awaiting it also
			// provides the pause before expanding.
			var shakeIncrease = new Interpolator(m => _shakeMultiplier = m)
			{
				start = 1f,
				end = 3f,
				capDeltaTime = true,
				duration = _squashShrinkDuration + _squashPause,
				easingMethod = EaseOutExpo,
				useTimeScale = false,
			};

			yield return StartCoroutine(shakeIncrease.Interpolate());

			// The same tweens are reused forward and retargeted to the opposite squash (x0.7, y1.3
			// by default), linear over the expand duration.
			xTween
				.InDuration(_squashExpandDuration)
				.WithEasing(Mathf.Lerp)
				.Reverse(false)
				.To(originalScale.x * (1f - _squashAmount))
				.Run(this);
			
			yield return yTween
				.InDuration(_squashExpandDuration)
				.WithEasing(Mathf.Lerp)
				.Reverse(false)
				.To(originalScale.y * (1f + _squashAmount))
				.Run(this);

			// Snaps back to the captured scale after the expand tween ends.
			transform.localScale = originalScale;
		}
	}
}
