/*
 * Each frame sets Time.timeScale from a list of updaters that callers add, adjust and remove: the
 * active one with the lowest priority number wins, otherwise normalTimeScale applies.
 */
using System.Collections.Generic;
using ProjectSwing.Initialization;
using Beldaria.DebugTools;
using UnityEngine;

namespace ProjectSwing.TimeScaleManagement
{
	public class TimeManager : DependentMonoBehaviour
	{
		/// <summary>
		/// Lower numbers win: with paused at scale 0 and slow motion at 0.3 both active, time
		/// stops; deactivating pause gives 0.3.
		/// </summary>
		public const int PAUSED_TIME_PRIORITY = 0;
		public const int TUTORIAL_TIME_PRIORITY = 1;
		public const int SLOW_MOTION_TIME_PRIORITY = 2;

		public class TimeUpdater
		{
			public int priority { get; private set; }
			public float timeScale;
			public bool isActive = true;

			public TimeUpdater(int priority)
			{
				// New updaters start at the current normal scale.
				timeScale = normalTimeScale;
				this.priority = priority;
			}
		}

		public static float normalTimeScale { get; private set; }

		private readonly List<TimeUpdater> _timeUpdaters = new List<TimeUpdater>();

		protected override void NormalAwake()
		{
			// Debug slow-motion runs use 0.2 as the base scale.
			normalTimeScale = DebugSettings.IsEnabled(DebugSetting.RunInSlowMotion) ? 0.2f : 1f;
		}

		private float timeScale
		{
			get
			{
				var winningUpdater = mostImportantUpdater;
				if (winningUpdater == null)
				{
					return normalTimeScale;
				}

				return winningUpdater.timeScale;
			}
		}

		private TimeUpdater mostImportantUpdater
		{
			get
			{
				var minPriority = int.MaxValue;
				TimeUpdater updater = null;
				foreach (var timeUpdater in _timeUpdaters)
				{
					// Strict less-than means that among equal priorities the earliest-added active
					// updater wins.
					if (timeUpdater.isActive && timeUpdater.priority < minPriority)
					{
						updater = timeUpdater;
						minPriority = timeUpdater.priority;
					}
				}

				return updater;
			}
		}

		protected override void DelayedUpdate()
		{
			Time.timeScale = timeScale;
		}

		public TimeUpdater AddUpdater(int priority)
		{
			var timeUpdater = new TimeUpdater(priority);
			_timeUpdaters.Add(timeUpdater);
			return timeUpdater;
		}

		public void RemoveUpdater(TimeUpdater updater)
		{
			_timeUpdaters.Remove(updater);
		}

	}
}
