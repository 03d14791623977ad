using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.TimeScaleManagement
{
	// A brief dip of the time scale on near misses and hits, eased back to normal in real time.
	public class SlowMotion
	{
		private const float SLOW_MOTION_FACTOR = 0.2f;
		private const float RESTORE_DURATION = 1.0f;

		private readonly TimeManager.TimeUpdater _timeUpdater;
		private Coroutine _restoreCoroutine;

		public SlowMotion()
		{
			// Inactive until triggered; pause and tutorial time outrank it.
			_timeUpdater = D.timeManager.AddUpdater(TimeManager.SLOW_MOTION_TIME_PRIORITY);
			_timeUpdater.isActive = false;
		}

		public void TriggerSlowMotion()
		{
			CoroutineRunner.Stop(_restoreCoroutine);

			var slowTimeScale = TimeManager.normalTimeScale * SLOW_MOTION_FACTOR;
			_timeUpdater.isActive = true;
			_timeUpdater.timeScale = slowTimeScale;

			var interpolator = new Interpolator(timeScale => _timeUpdater.timeScale = timeScale)
			{
				start = slowTimeScale,
				end = TimeManager.normalTimeScale,
				duration = RESTORE_DURATION,
				easingMethod = Easing.EaseInQuad,
				useTimeScale = false,
				finishedAction = () =>
				{
					_timeUpdater.isActive = false;
					_restoreCoroutine = null;
				}
			};

			_restoreCoroutine = CoroutineRunner.Start(interpolator.Interpolate());
		}
	}
}
