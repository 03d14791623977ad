/*
 * Loads segment prefabs out of additively loaded scenes into parent objects that persist across
 * scene loads, makes a mirrored copy of every normal and reward segment, and picks one segment per
 * index. Initialize must finish before GetSegment is used, since selection reads the filled lists,
 * the highest difficulty and the mirror map. GetSegment seeds its generators from the index plus a
 * per-round seed and caches each result, and a new round clears that cache and draws a new seed.
 * The choice for an index depends on up to four preceding indexes, fetched recursively: their ids
 * are excluded and their difficulty lowers the upper bound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Beldaria.DebugTools;
using Beldaria.Logging;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;

namespace ProjectSwing.Segments
{
	public class SegmentProvider : MonoBehaviour
	{
		/// <summary>
		/// Caps the upper bound at the highest loaded difficulty plus 5, however large the index
		/// grows.
		/// </summary>
		private const					int MAX_UPPER_BOUND_ABOVE_HIGHEST_DIFFICULITY = 5;
        /// <summary>
        /// The most recent previous segment's difficulty is scaled by 0.3 and the one before by
        /// 0.15; GetUpperDifficultyBound reads one factor per counted segment, so this needs at
        /// least PREV_SEGMENTS_TO_ACCOUNT_FOR_IN_UPPER_BOUND entries.
        /// </summary>
        private static readonly float[]	SubtractFromUpperBoundFactors = { 0.3f, 0.15f };

        /// <summary>
        /// Number of preceding indexes whose segment ids are excluded, so neither a segment nor its
        /// mirror comes back within four indexes.
        /// </summary>
        private const					int MIN_SEGMENTS_BEFORE_REPEAT = 4;

        /// <summary>
        /// Starting tolerance around the selected difficulty; 0 demands an exact match and
        /// GetSegment widens it by one for each attempt that finds nothing.
        /// </summary>
        private const					int STANDARD_DIFFICULITY_VARIANCE = 0;

		private const					int PREV_SEGMENTS_TO_ACCOUNT_FOR_IN_UPPER_BOUND = 2;

        private const					string SEGMENTS_PARENT_NAME = "Segments";
		private const					string NORMAL_SEGMENT_PARENT_NAME = "NormalSegments";
		private const					string MIRRORED_SEGMENT_PARENT_NAME = "MirroredSegments";
		private const					string REWARD_SEGMENT_PARENT_NAME = "RewardSegments";
		private const					string FIRST_SEGMENT_PARENT_NAME = "FirstSegment";

        private const					string	FIRST_SEGMENT_SCENE = "FirstSegment";
        private static readonly string[]	SegmentScenes = { "MainSegments" };
		private static readonly string[]	RewardSegmentScenes = { "RewardSegments" };
        private readonly List<KeyValuePair<Segment, int>>	_normalSegmentToDifficulty = new List<KeyValuePair<Segment, int>>();
        private readonly List<Segment>						_rewardSegments = new List<Segment>();
		/// <summary>
		/// Normal and reward prefabs map to their mirrored instance; both sides carry the same id.
		/// </summary>
		private readonly Dictionary<Segment, Segment>		_segmentToMirrored = new Dictionary<Segment, Segment>();
        /// <summary>
        /// Per-round cache that keeps an index's segment stable and stops the recursion in
        /// GetSegment from choosing again.
        /// </summary>
        private readonly Dictionary<int, Segment>			_indexToSegment = new Dictionary<int, Segment>();
		private Segment										_firstSegment;

        [SerializeField] private AnimationCurve				_difficultySelectionCurve;

		private PseudoRandom	_rewardRandom;
		private System.Random	_segmentRandom;

		private int			_currentSeed;
		private int			_highestDifficulity;
		private Transform	_mirroredSegmentParent;
		private EasingMethod _difficultySelectionEasing;


        public		IEnumerator	Initialize()
		{
			_difficultySelectionEasing = EasingMethodExtensions.FromAnimationCurve(_difficultySelectionCurve);

            D.InvokeWhenInitialized(() => { D.gameEvents.aboutToStartNewRound += OnAboutToStartNewRound; });

            // The cast keeps the low 32 bits of the tick count, so the seed may be negative;
            // adding an index to it wraps in unchecked arithmetic.
            _currentSeed = (int)DateTime.UtcNow.Ticks;

			Transform normalSegmentParent = CreateSegmentParent(NORMAL_SEGMENT_PARENT_NAME);
			Transform rewardSegmentParent = CreateSegmentParent(REWARD_SEGMENT_PARENT_NAME);
			Transform firstSegmentParent = CreateSegmentParent(FIRST_SEGMENT_PARENT_NAME);

			CoroutineRunner.Start(LoadSegmentsInScene(
				FIRST_SEGMENT_SCENE,
				firstSegmentParent,
				kvp => _firstSegment = kvp.Key));

			foreach (string sceneName in SegmentScenes)
			{
				CoroutineRunner.Start(LoadSegmentsInScene(
					sceneName,
					normalSegmentParent,
					kvp => _normalSegmentToDifficulty.Add(kvp)));
			}

			Coroutine lastCoroutine = null;
			foreach (string sceneName in RewardSegmentScenes)
			{
				lastCoroutine = CoroutineRunner.Start(LoadSegmentsInScene(
					sceneName,
					rewardSegmentParent,
					kvp => _rewardSegments.Add(kvp.Key)));
			}

			// Waits on the coroutine of the last reward scene; the code below reads lists that the
			// load callbacks fill.
			yield return lastCoroutine;

			// Max throws on an empty sequence, so at least one normal segment must have loaded.
			_highestDifficulity = _normalSegmentToDifficulty.Max(kvp => kvp.Value);

			CreateMirroredSegments();
		}

		private void	OnAboutToStartNewRound()
		{
			_indexToSegment.Clear();
            _currentSeed = (int)DateTime.UtcNow.Ticks;
		}

		public	void	ResetForTest()
        {
            OnAboutToStartNewRound();
		}

		private Transform CreateSegmentParent(string name)
		{
			Transform	parent = new GameObject(name).transform;
			DontDestroyOnLoad(parent.gameObject);
			return parent;
		}

		private void CreateMirroredSegments()
		{
			_mirroredSegmentParent = CreateSegmentParent(MIRRORED_SEGMENT_PARENT_NAME);

			// Ids start at 1, since the first segment keeps the default id 0.
			int id = 1;
			// Union drops duplicates, so a prefab found in both lists gets one mirror and
			// Dictionary.Add is not handed the same key twice.
			foreach (Segment normalSegment in _normalSegmentToDifficulty
				.Select(kvp => kvp.Key)
				.Union(_rewardSegments))
			{
				Segment mirroredSegment = Instantiate(normalSegment, _mirroredSegmentParent);
				mirroredSegment.MirrorOnY();
				mirroredSegment.name = mirroredSegment.name.RemoveCloneSuffix();
				mirroredSegment.name += "_mirrored";
				_segmentToMirrored.Add(normalSegment, mirroredSegment);
				// Sharing the id lets the repeat exclusion in GetSegment treat a segment and its
				// mirror as the same one.
				normalSegment.id = id;
				mirroredSegment.id = id;
				id++;
			}
		}

		private IEnumerator LoadSegmentsInScene(
			string					sceneName,
			Transform				parent,
			Action<KeyValuePair<Segment, int>>	loadedCallback)
		{
			SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
			// An additive LoadScene finishes on the next frame, so the roots are read only after
			// one yield.
			yield return null;

			Scene segmentScene = SceneManager.GetSceneByName(sceneName);

			GameObject segmentRoot = null;
			foreach (GameObject root in segmentScene.GetRootGameObjects())
			{
				if (root.name != SEGMENTS_PARENT_NAME)
				{
					Destroy(root);
				}
				else
				{
					segmentRoot = root;

					// Reparenting takes the child out of this root, so taking child 0 until none
					// are left walks them all; each child needs a Segment component, since its
					// difficultyScore is read.
					while (segmentRoot.transform.childCount > 0)
					{
						Transform child = segmentRoot.transform.GetChild(0);
						Segment segment = child.GetComponent<Segment>();

						loadedCallback.SafeInvoke(new KeyValuePair<Segment, int>(segment, segment.difficultyScore));

						child.parent = parent;
						// Prefabs stay inactive; SegmentSpawner activates the copies it
						// instantiates.
						segment.gameObject.SetActive(false);
					}

					Destroy(segmentRoot);
				}
			}
		}

		public	Segment	GetSegment(int index)
		{
			int	difficultyVariance = STANDARD_DIFFICULITY_VARIANCE;
			Segment	chosenSegment;

            if (_indexToSegment.TryGetValue(index, out chosenSegment))
            {
                return chosenSegment;
            }
			
			// Both generators are fields and are reseeded from index plus round seed on every
			// uncached call, including the recursive calls below.
			_segmentRandom = new System.Random(index + _currentSeed);
			_rewardRandom = new PseudoRandom(1.0f, index + _currentSeed);

			if (index == 0)
			{
				chosenSegment = _firstSegment;
			}
			else
			{
				chosenSegment = PossiblyGetRewardSegment();
			}

			if (chosenSegment == null)
			{
				List<Segment>	prevSegments = new List<Segment>();
				// Collects up to MIN_SEGMENTS_BEFORE_REPEAT earlier indexes, e.g. index 6 gathers
				// 2 to 5 and index 2 gathers 0 and 1; each is chosen first if not cached.
				for (int i = Mathf.Max(0, index - MIN_SEGMENTS_BEFORE_REPEAT); i < index; i++)
				{
					Segment	prevSegment = GetSegment(i);
					prevSegments.Add(prevSegment);
				}

				do
				{
					float	upperDifficultyBound = GetUpperDifficultyBound(index, prevSegments);
					float	lowerDifficultyBound = GetLowerDifficultyBound(index);

					// The easing maps a random t in [0, 1) between the bounds, then rounds; with a
					// curve mapping t to itself, bounds 1 and 4.2 and t = 0.5 give 2.6, so
					// difficulty 3.
					int selectedDifficulty = Mathf.RoundToInt(_difficultySelectionEasing(lowerDifficultyBound, upperDifficultyBound, (float)_segmentRandom.NextDouble()));

					// With variance 0 and selected difficulty 3, only difficulty-3 segments whose
					// id differs from every previous segment qualify.
					var validSegments = _normalSegmentToDifficulty
						.Where(kvp =>
								kvp.Value >= selectedDifficulty - difficultyVariance &
								kvp.Value <= selectedDifficulty + difficultyVariance &
								prevSegments.All(s => s.id != kvp.Key.id))
						.Select(kvp => kvp.Key);

					int validSegmentsCount = validSegments.Count();
					if (validSegmentsCount == 0)
					{
						// Each empty attempt widens the range by one and draws again, so the loop
						// ends only once some normal segment has an id outside prevSegments.
						difficultyVariance++;
					}
					else
					{
						chosenSegment = validSegments.ElementAt(_segmentRandom.Next(0, validSegmentsCount));

						// Half of the normal picks are swapped for their mirrored instance.
						if (_segmentRandom.NextDouble() < 0.5)
						{
							chosenSegment = _segmentToMirrored[chosenSegment];
						}
					}
				}
				while (chosenSegment == null);
			}

			_indexToSegment[index] = chosenSegment;

			return chosenSegment;

		}

		public	float	GetUpperDifficultyBound(int index, List<Segment> prevSegments)
		{
			// Example: index 16 gives 1 + 8 × 1.3 = 11.4; previous difficulties 5 (latest) and 4
			// subtract 1.5 and 0.6, leaving 9.3 before the cap.
			float	globalDifficultyIncrease = 1.0f + Mathf.Pow(index, 0.75f) * 1.3f;

			int	lastSegmentIndex = prevSegments.Count - 1;
			// With four previous segments the loop visits positions 3 and 2, with one it visits
			// only 0, and with none lastSegmentIndex is -1 and the loop body never runs.
			int	loopEndIndex = Mathf.Max(lastSegmentIndex - PREV_SEGMENTS_TO_ACCOUNT_FOR_IN_UPPER_BOUND + 1, 0);
			for (int i = lastSegmentIndex, j = 0; i >= loopEndIndex; i--, j++)
			{
				Segment	prevSegment = prevSegments[i];
				globalDifficultyIncrease -= SubtractFromUpperBoundFactors[j] * prevSegment.difficultyScore;
			}

			return Mathf.Min(
				globalDifficultyIncrease,
				_highestDifficulity + MAX_UPPER_BOUND_ABOVE_HIGHEST_DIFFICULITY);
		}

		public	float	GetLowerDifficultyBound(int index)
		{
			return 1;
		}

		private	Segment		PossiblyGetRewardSegment()
		{
			// A reward is taken when the reward generator's Get returns true or the
			// OnlyRewardSegments debug setting is on; otherwise null sends GetSegment to the
			// difficulty-based pick.
			if (_rewardRandom.Get(0.1f, true) || DebugSettings.IsEnabled(DebugSetting.OnlyRewardSegments))
			{
				Segment segment = _rewardSegments.GetRandomElement();

				// The mirror choice here uses UnityEngine.Random, not the seeded generators.
				return UnityEngine.Random.value < 0.5f ? _segmentToMirrored[segment] : segment;
			}

			return null;
		}
	}
}
