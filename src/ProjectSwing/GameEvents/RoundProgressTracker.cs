/*
 * Tracks one round's score and segment progress: coins and completed segments add up to the score,
 * the furthest segment the player has climbed above sets the respawn position, and highscore and
 * last-score markers are placed on the segment where the round would reach those scores. Outside
 * code calls CollectCoin and, repeatedly, UpdateSegmentScore with the player and the
 * index-to-segment map; the latter also raises segment reached and completed events. Lost-life and
 * lost-all-lives events become segment death and failed events for the furthest segment. A game
 * scene load records the finished round's score, makes fresh markers and clears the round state.
 */
using System;
using System.Collections.Generic;
using Beldaria.Utility;
using UnityEngine;
using EventData = GameEvents.EventData;
using Object = UnityEngine.Object;

namespace ProjectSwing.GameEvents
{
    #region main class

    public class RoundProgressTracker
    {
        #region constants
        
        /// <summary>
        /// Each coin adds 5 points, so 3 coins give 15.
        /// </summary>
        private const int SCORE_PER_COIN = 5;

        // how many points more than the current score
        // the last round score marker has to be above to be shown
        private const float MIN_SCORE_DIFF_TO_SHOW_LAST_SCORE = 100f;
        #endregion


        #region fields
        
        /// <summary>
        /// The save state's secondsPlayed at the moment the current segment was reached;
        /// segmentDuration subtracts it.
        /// </summary>
        private double _segmentStartTime;
        
        private ScoreMarker _highscoreMarker;
        
        private ScoreMarker _lastScoreMarker;

        private int _collectedCoinsThisRound;
        /// <summary>
        /// The last map passed to UpdateSegmentScore; it stays null until then, which
        /// ShouldInvokeSegmentEvent checks before any death event is built.
        /// </summary>
        private Dictionary<int, Segments.Segment> _indexToSegment;

        // score of the previous round without the segment count down, so the highscore is actually the score
        // of the next round that the player will want to outplay (and not the highscore counting down during death)
        private int _lastRoundScore;
        
        // only saved and added up on segment completion, actual score during segment happens live
        private int _segmentScore;
        #endregion


        #region constructor

        public RoundProgressTracker()
        {
            // -1 means no segment has been reached yet, so the first reached segment gets no
            // completion credit.
            furthestReachedSegment = -1;

            // reset between game rounds
            D.gameEvents.loadedGameScene      += OnLoadedGameScene;
            D.gameEvents.playerLostAllLives   += OnPlayerLostAllLives;
            D.gameEvents.playerLostALife      += OnPlayerLostALife;

            LoadHighscoreMarkers();
        }
        #endregion


        #region static utility

        private static int SegmentDifficulityToScore(int difficulity)
        {
            // Difficulty 1 or below gives 100 and each step above adds 40: difficulty 3 gives 100
            // + 40*2 = 180 before RoundToNearest with 10.
            return MiscUtil.RoundToNearest(100 + 40*Math.Max(0, difficulity - 1), 10);
        }
        #endregion


        #region properties

        public Vector3 respawnPosition { get; private set; }

        public int furthestReachedSegment { get; private set; }

        public int score
        {
            get
            {
                float score = coinScore + _segmentScore;

                // Clamped to never go below zero; 4 coins (20) plus 280 segment points gives 300.
                return Mathf.Max(0, Mathf.RoundToInt(score));
            }
        }

        private int coinScore
        {
            get { return _collectedCoinsThisRound * SCORE_PER_COIN; }
        }

        /// <summary>
        /// Measured in the save state's seconds played, which only grow while the game state is
        /// Playing.
        /// </summary>
        private double segmentDuration => D.saveState.secondsPlayed - _segmentStartTime;
        #endregion


        #region events

        public event Action scoreChanged;
        #endregion


        #region event handlers

        private void OnPlayerLostALife(Player.DeathSource deathSource)
        {
            // Before the first UpdateSegmentScore, or before any segment is reached, there is no
            // segment to report.
            if (!ShouldInvokeSegmentEvent()) return;

            Segments.Segment segment = _indexToSegment[furthestReachedSegment];
            D.gameEvents.InvokeSegmentDeath(
                new EventData.SegmentEventData
                {
                    name     = segment.prefabName,
                    position = furthestReachedSegment,
                },
                deathSource);
        }

        private void OnPlayerLostAllLives()
        {
            if (!ShouldInvokeSegmentEvent()) return;

            Segments.Segment segment = _indexToSegment[furthestReachedSegment];
            D.gameEvents.InvokeSegmentFailed(
                new EventData.SegmentEventData
                {
                    name     = segment.prefabName,
                    position = furthestReachedSegment,
                    duration = segmentDuration,
                });
        }

        private bool ShouldInvokeSegmentEvent()
        {
            if (_indexToSegment == null) return false;
            if (furthestReachedSegment == -1) return false;
            if (!_indexToSegment.ContainsKey(furthestReachedSegment)) return false;

            return true;
        }

        private void OnLoadedGameScene()
        {
            LoadHighscoreMarkers();
            
            // Must run before the reset below, so it captures the finished round's score rather
            // than zero.
            _lastRoundScore = score;
            
            furthestReachedSegment   = -1;
            _collectedCoinsThisRound = 0;
            _segmentScore            = 0;
        }

        private void LoadHighscoreMarkers()
        {
            var prefab = Resources.Load<ScoreMarker>("Prefabs/ScoreMarker");

            _highscoreMarker   = Object.Instantiate(prefab).WithTitle("Highscore");
            _lastScoreMarker = Object.Instantiate(prefab).WithTitle("Last Score");
        }
        #endregion


        #region getting called by other classes
        
        public void CollectCoin()
        {
            _collectedCoinsThisRound++;
            // Each coin also adds one to the saved currency through SaveHelper, which raises
            // currencyGained before scoreChanged below.
            SaveHelper.EarnCurrency(1);
            
            scoreChanged.SafeInvoke();
        }

        public void UpdateSegmentScore(Player.PlayerMain player, Dictionary<int, Segments.Segment> indexToSegment)
        {
            // A dead player neither advances progress nor moves the markers.
            if (!player.isAlive) return;

            _indexToSegment = indexToSegment;

            foreach (KeyValuePair<int, Segments.Segment> keyValue in indexToSegment)
            {
                Segments.Segment segment = keyValue.Value;
                int              index   = keyValue.Key;

                float playerHeight = player.transform.position.y;
                float segmentHeight = segment.transform.position.y;

                // A segment counts as reached once the player's y is above the segment's y and its
                // index is beyond the furthest one so far.
                bool reachedNewSegment = playerHeight > segmentHeight
                    && index > furthestReachedSegment;

                if (!reachedNewSegment) continue;

                int previousSegment = furthestReachedSegment;
                furthestReachedSegment = index;
                respawnPosition        = segment.transform.position;

                // Reaching a segment completes the previous one: going from 2 to 3 adds segment
                // 2's difficulty score, then raises completed for 2 with its duration.
                if (previousSegment >= 0)
                {
                    // invoke segment completed event for previous segment
                    Segments.Segment previousSegmentObject = _indexToSegment[previousSegment];
                    _segmentScore += SegmentDifficulityToScore(previousSegmentObject.difficultyScore);
                    scoreChanged.SafeInvoke();

                    D.gameEvents.InvokeSegmentCompleted(
                        new EventData.SegmentEventData
                        {
                            name     = previousSegmentObject.prefabName,
                            position = previousSegment,
                            duration = segmentDuration,
                        });
                }
                
                // Reset only after the completed event has read segmentDuration, so that duration
                // covers the previous segment.
                _segmentStartTime = D.saveState.secondsPlayed;
                D.gameEvents.InvokeSegmentReached(
                    new EventData.SegmentEventData
                    {
                        name     = keyValue.Value.prefabName,
                        position = furthestReachedSegment
                    });

            }

            UpdateMarkers(player);
        }

        private void UpdateMarkers(Player.PlayerMain player)
        {
            // Each marker is checked and placed while it exists; a passed one destroys itself.
            if (_highscoreMarker) _highscoreMarker.CheckIfPassed(player);
            if (_lastScoreMarker) _lastScoreMarker.CheckIfPassed(player);

            if (_highscoreMarker) PlaceHighscoreMarker(_highscoreMarker, D.saveState.highscore);

            // Shown only when the highscore beats the last round's score by more than 100: a
            // highscore of 500 qualifies with a last score of 350 but not with 420.
            if (_lastScoreMarker && D.saveState.highscore > _lastRoundScore + MIN_SCORE_DIFF_TO_SHOW_LAST_SCORE)
            {
                PlaceHighscoreMarker(_lastScoreMarker, _lastRoundScore);
            }
        }

        private void PlaceHighscoreMarker(ScoreMarker marker, int markerScore)
        {
            if (markerScore == 0 || marker.wasPassed) return;

            int lowestSegment = int.MaxValue;

            foreach (KeyValuePair<int, Segments.Segment> keyValue in _indexToSegment)
            {
                // Only segments beyond the furthest reached one are candidates.
                if (keyValue.Key <= furthestReachedSegment) continue;

                // Projected score on reaching this segment: with 300 segment points, 20 coin
                // points and a difficulty-3 segment (180) it is 500, enough for a 400 marker.
                int segmentScore =
                      _segmentScore
                    + SegmentDifficulityToScore(keyValue.Value.difficultyScore)
                    + coinScore;

                // Among qualifying segments the lowest index wins, so the marker sits at the first
                // segment where the score would reach it.
                bool reachedFromBelow = segmentScore >= markerScore
                    && keyValue.Key < lowestSegment;

                if (reachedFromBelow) lowestSegment = keyValue.Key;
            }

            // If no segment reaches the marker score, the marker keeps its previous position.
            if (lowestSegment == int.MaxValue) return;

            Segments.Segment segment = _indexToSegment[lowestSegment];
            marker.UpdatePosition(segment.transform.position.y);
        }
        #endregion
    }
    #endregion
}
