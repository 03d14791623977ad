/*
 * Keeps one private copy of the current save state and forwards its per-field change callbacks to
 * stable events, so listeners subscribe once and keep receiving updates after the save is
 * replaced. SetSaveState detaches the callbacks from the old copy and deep-copies the incoming
 * state through a JSON round trip. It then wires each callback to raise its specific event
 * followed by saveChanged. Finally it fires every event once so listeners refresh from the new
 * values. Callers must change the copy reached through currentSaveState, not the object they
 * passed in.
 */
using System;
using Beldaria.Utility;

namespace ProjectSwing.Platforms
{
    /// <summary>
    /// Relays <see cref="ISaveState"/>'s property events regardless of the actual <see cref="ISaveState"/> instance
    /// by swapping the knowledge about the current <see cref="ISaveState"/> instance.
    /// The current <see cref="ISaveState"/> can be changed by calling <see cref="SetSaveState"/>.
    /// </summary>
    public class SaveBroadcaster : ISaveBroadcaster
    {
        /// <summary>
        /// Always a copy created by SetSaveState, never the instance a caller passed in.
        /// </summary>
        private SaveState _currentSaveState;

        public ISaveState currentSaveState => _currentSaveState;

        /// <summary>
        /// Raised last in SetSaveState, after every field event, so its handlers run once all field
        /// listeners have already refreshed.
        /// </summary>
        public event Action saveStateSet;

        /// <summary>
        /// Raised after a change to any persisted field except seconds played, and once more
        /// whenever a new save is set.
        /// </summary>
        public event Action saveChanged;

        public event Action highscoreChanged;

        public event Action coinsChanged;

        public event Action totalCoinsCollectedChanged;

        public event Action usedCharacterIdChanged;

        public event Action usedSpaceshipIdChanged;

        public event Action ownedCharacterIdsChanged;

        public event Action ownedSpaceshipIdsChanged;

        public event Action ownedGiftsChanged;

        public event Action secondsPlayedChanged;

        public void SetSaveState(ISaveState state)
        {
            // Clearing the outgoing copy's callbacks means code still holding that object, such as
            // a merge comparing old and new states, can no longer trigger this broadcaster's
            // events.
            if (_currentSaveState != null)
            {
                _currentSaveState.highscoreChanged = null;
                _currentSaveState.coinsChanged = null;
                _currentSaveState.totalCoinsCollectedChanged = null;
                _currentSaveState.usedCharacterIdChanged = null;
                _currentSaveState.usedSpaceshipIdChanged = null;
                _currentSaveState.ownedCharacterIdsChanged = null;
                _currentSaveState.ownedSpaceshipIdsChanged = null;
                _currentSaveState.ownedGiftsChanged = null;
                _currentSaveState.secondsPlayedChanged = null;
            }
            
            // The JSON round trip decouples the stored copy from the argument, and the JsonIgnore
            // callback fields are dropped, so no handlers from the argument carry over. The result
            // is always a concrete SaveState, whatever ISaveState implementation was passed.
            _currentSaveState = state.ToJson().FromJson<SaveState>();
            _currentSaveState.highscoreChanged = () =>
            {
                highscoreChanged.SafeInvoke();
                saveChanged.SafeInvoke();
            };

            _currentSaveState.coinsChanged = () =>
            {
                coinsChanged.SafeInvoke();
                saveChanged.SafeInvoke();
            };

            _currentSaveState.totalCoinsCollectedChanged = () =>
            {
                totalCoinsCollectedChanged.SafeInvoke();
                saveChanged.SafeInvoke();
            };

            _currentSaveState.usedCharacterIdChanged = () =>
            {
                usedCharacterIdChanged.SafeInvoke();
                saveChanged.SafeInvoke();
            };

            _currentSaveState.usedSpaceshipIdChanged = () =>
            {
                usedSpaceshipIdChanged.SafeInvoke();
                saveChanged.SafeInvoke();
            };

            _currentSaveState.ownedCharacterIdsChanged = () =>
            {
                ownedCharacterIdsChanged.SafeInvoke();
                saveChanged.SafeInvoke();
            };

            _currentSaveState.ownedSpaceshipIdsChanged = () =>
            {
                ownedSpaceshipIdsChanged.SafeInvoke();
                saveChanged.SafeInvoke();
            };

            _currentSaveState.ownedGiftsChanged = () =>
            {
                ownedGiftsChanged.SafeInvoke();
                saveChanged.SafeInvoke();
            };

            // Seconds played raises only its own event and does not raise saveChanged.
            _currentSaveState.secondsPlayedChanged = () =>
            {
                secondsPlayedChanged.SafeInvoke();
            };
            
            // Every event fires even when its value did not change, so each listener re-reads from
            // the new copy; saveChanged comes first and saveStateSet last.
            saveChanged.SafeInvoke();
            highscoreChanged.SafeInvoke();
            coinsChanged.SafeInvoke();
            totalCoinsCollectedChanged.SafeInvoke();
            usedCharacterIdChanged.SafeInvoke();
            usedSpaceshipIdChanged.SafeInvoke();
            ownedCharacterIdsChanged.SafeInvoke();
            ownedSpaceshipIdsChanged.SafeInvoke();
            ownedGiftsChanged.SafeInvoke();
            secondsPlayedChanged.SafeInvoke();
            saveStateSet.SafeInvoke();
        }
    }
}
