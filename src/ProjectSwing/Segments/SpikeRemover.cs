/*
 * Destroys every Spike under a newly spawned segment whose index is below
 * SEGMENTS_TO_PASS_BEFORE_SPIKES, apart from index 0; the handler is subscribed once
 * initialization allows.
 */
using System;
using Beldaria.Logging;
using UnityEngine;

namespace ProjectSwing.Segments
{
	public static class SpikeRemover
	{
		public const int	SEGMENTS_TO_PASS_BEFORE_SPIKES = 2;

		public static void Initialize()
		{
			D.InvokeWhenInitialized(Subscribe);
		}

		private static void Subscribe()
		{
			D.gameEvents.segmentSpawned += OnSegmentSpawned;
		}

		private static void OnSegmentSpawned(int index, Segment segment)
		{
			// With the constant at 2, index 1 is the only non-negative index affected.
			if (index < SEGMENTS_TO_PASS_BEFORE_SPIKES && index != 0)
			{
				foreach (var spike in segment.GetComponentsInChildren<Spike>())
				{
					UnityEngine.Object.Destroy(spike.gameObject);
				}
			}
		}
	}
}
