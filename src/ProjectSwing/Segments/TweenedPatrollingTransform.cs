/*
 * Moves this object back and forth between two marker positions, easing each leg with its own
 * curve and pausing after each leg. The route is built once in Awake, and the loop starts each
 * time the component is enabled.
 */
using System.Collections;
using Beldaria.Tweening;
using Beldaria.Tweening.Tweens;
using static Beldaria.Utility.Easing;
using UnityEngine;

namespace ProjectSwing.Segments
{
	public class TweenedPatrollingTransform : MonoBehaviour
	{
		[SerializeField] private	Transform		_fromPos;
		[SerializeField] private	Transform		_toPos;

		[SerializeField] private	AnimationCurve	_forwardCurve;
		[SerializeField] private	float			_forwardDuration;
		[SerializeField] private	float			_firstWaitDuration;

		[SerializeField] private	AnimationCurve	_backwardsCurve;
		[SerializeField] private	float			_backwardsDuration;
		[SerializeField] private	float			_secondWaitDuration;

		private PosTween _forwardTween;
		private PosTween _backwardsTween;

		/// <summary>
		/// Marker positions are read only here, so moving the markers afterward does not change the
		/// route.
		/// </summary>
		private void Awake()
		{
			_forwardTween = new PosTween()
				.From(_fromPos.position)
				.To(_toPos.position)
				.WithTarget(transform)
				.InDuration(_forwardDuration)
				.WithEasing(EasingMethodExtensions.FromAnimationCurve(_forwardCurve))
				.UsingTimeScale();

			_backwardsTween = new PosTween()
				.From(_toPos.position)
				.To(_fromPos.position)
				.WithTarget(transform)
				.InDuration(_backwardsDuration)
				.WithEasing(EasingMethodExtensions.FromAnimationCurve(_backwardsCurve))
				.UsingTimeScale();
		}

		private void OnEnable()
		{
			// Unity stops a behaviour's coroutines when its object is deactivated, so each enable
			// starts the loop again from the forward leg.
			StartCoroutine(Move());
		}

		private IEnumerator		Move()
		{
			while (true)
			{
				yield return _forwardTween.Run(this);
				// WaitForSeconds uses scaled time, as the tweens do through UsingTimeScale.
				yield return new WaitForSeconds(_firstWaitDuration);

				yield return _backwardsTween.Run(this);
				yield return new WaitForSeconds(_secondWaitDuration);
			}
		}
	}
}
