/*
 * Keeps segment instances around the camera view each frame: segments stack upward from index 0,
 * copies far from the view are deactivated or destroyed, and progress scoring is updated after
 * each pass. Prefabs come from the segment provider and are cached per index, and live instances
 * are keyed by index so a deactivated one is reactivated rather than instantiated again. Each side
 * keeps an index and a world-space frontier for the next slot; deactivating a far segment steps
 * that pair back so the segment returns when the camera nears it.
 */
using System.Collections.Generic;
using ProjectSwing.Initialization;
using ProjectSwing.Player;
using UnityEngine;

namespace ProjectSwing.Segments
{
	public class SegmentSpawner : DependentMonoBehaviour
	{
		/// <summary>
		/// A side spawns once the camera edge comes within 20 units of that side's frontier.
		/// </summary>
		private const	float	SPAWN_THRESHOLD = 20;

		/// <summary>
		/// Both distances are measured from the segment's nearer edge to the view edge: past 50 a
		/// segment is deactivated, past 150 destroyed.
		/// </summary>
		private const	int		DISTANCE_BEFORE_DESTROY_SEGMENT = 150;
		private const	int		DISTANCE_BEFORE_DEACTIVATE_SEGMENT = 50;

		private int	_upperSegmentIndex;
		private float	_upperSpawnBound;

		private int	_lowerSegmentIndex;
		private float	_lowerSpawnBound;

		private PlayerMain _player;
		private readonly Dictionary<int, Segment>	_indexToInstance = new Dictionary<int, Segment>();
		private readonly Dictionary<int, Segment>	_indexToSegment = new Dictionary<int, Segment>();

		protected override	void	DelayedAwake()
		{
			_upperSegmentIndex = 0;
			_lowerSegmentIndex = 0;

			// The lower frontier starts at the top of segment 0, so the downward loop's first
			// spawn places index 0 at 0 and reuses the instance the upward loop made.
			_lowerSpawnBound = GetSegmentFromIndex(0).height;
			_player = FindObjectOfType<PlayerMain>();
		}

		private void UpdateSegmentScore()
		{
			D.roundProgressTracker.UpdateSegmentScore(_player, _indexToInstance);
		}


		protected override	void	DelayedUpdate()
		{
			float	cameraTop = Camera.main.transform.position.y + Camera.main.orthographicSize;
			float	cameraBottom = Camera.main.transform.position.y - Camera.main.orthographicSize;

			while (cameraTop > _upperSpawnBound - SPAWN_THRESHOLD && _upperSegmentIndex >= 0)
			{
				Segment	newSegment = SpawnSegment(_upperSegmentIndex, _upperSpawnBound, false);

				_upperSpawnBound += newSegment.height;
				_upperSegmentIndex++;
			}

			// The lower loop runs only while its index is not negative, so it places index 0 and
			// then, with index -1, stops until a deactivation below steps it back.
			while (cameraBottom < _lowerSpawnBound + SPAWN_THRESHOLD && _lowerSegmentIndex >= 0)
			{
				Segment	newSegment = SpawnSegment(_lowerSegmentIndex, _lowerSpawnBound, true);

				_lowerSpawnBound -= newSegment.height;
				_lowerSegmentIndex--;
			}

			// Removals are gathered and applied after the loop, since the dictionary must not
			// change while its keys are enumerated.
			List<int> segmentIndexesToRemove = null;
			foreach (int index in _indexToInstance.Keys)
			{
				Segment segment = _indexToInstance[index];

				float	segmentBottom = segment.transform.position.y;
				// Height is added to the transform y, so this is the upper edge in world space
				// when height is positive.
				float	segmentTop = segmentBottom + segment.height;

				bool	segmentIsAboveCamera = segmentBottom > cameraTop;
				bool	segmentIsBelowCamera = segmentTop < cameraBottom;

				// The gap is 0 whenever the segment overlaps the view.
				float	diff = segmentIsAboveCamera
					? segmentBottom - cameraTop
					: segmentIsBelowCamera
						? cameraBottom - segmentTop
						: 0;

				if (diff > DISTANCE_BEFORE_DESTROY_SEGMENT)
				{
					if (segmentIndexesToRemove == null)
					{
						segmentIndexesToRemove = new List<int>();
					}

					segmentIndexesToRemove.Add(index);
					Destroy(segment.gameObject);
				}
				else if (diff > DISTANCE_BEFORE_DEACTIVATE_SEGMENT && segment.gameObject.activeSelf)
				{
						segment.gameObject.SetActive(false);

					if (segmentIsAboveCamera)
					{
						// Moving the frontier back by the segment's height lets the spawn loop
						// reach this index again and reactivate the same instance.
						_upperSpawnBound -= segment.height;
						_upperSegmentIndex--;
					}
					else if (segmentIsBelowCamera)
					{
						_lowerSpawnBound += segment.height;
						_lowerSegmentIndex++;
					}
				}
			}

			if (segmentIndexesToRemove != null)
			{
				foreach (int index in segmentIndexesToRemove)
				{
					_indexToInstance.Remove(index);
				}
			}
			UpdateSegmentScore();
		}

		private Segment			SpawnSegment(int segmentIndex, float position, bool spawningDownwards)
		{
			// A reused instance keeps its old position, and the position argument is ignored.
			bool spawnedBefore = _indexToInstance.ContainsKey(segmentIndex);

			if (spawnedBefore)
			{
				Segment	existingSegment = _indexToInstance[segmentIndex];
				existingSegment.gameObject.SetActive(true);

				return existingSegment;
			}
			
			Segment	segmentToSpawn = GetSegmentFromIndex(segmentIndex);

			if (spawningDownwards)
			{
				// Downward, the position given is the segment's top edge, so the height is
				// subtracted to place its bottom.
				position -= segmentToSpawn.height;
			}

			Segment	newSegment = Instantiate(segmentToSpawn, new Vector3(0, position, 0), Quaternion.identity);

			_indexToInstance[segmentIndex] = newSegment;
			newSegment.gameObject.SetActive(true);

			// SpikeRemover listens for this event to strip spikes from early segments.
			D.gameEvents.InvokeSegmentSpawned(segmentIndex, newSegment);

			return newSegment;
		}

		private Segment	GetSegmentFromIndex(int segmentIndex)
		{
            Segment	prefab;
			if (!_indexToSegment.TryGetValue(segmentIndex, out prefab))
			{
                prefab = D.segmentProvider.GetSegment(segmentIndex);
                _indexToSegment[segmentIndex] = prefab;
			}

			return prefab;
		}
	}
}
