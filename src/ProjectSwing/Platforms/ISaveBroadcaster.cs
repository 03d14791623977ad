/*
 * Exposes the current save state, one change event per stored field, and the general saveChanged
 * and saveStateSet events, so listeners can react only to the values they display.
 */
using System;

namespace ProjectSwing.Platforms
{
    public interface ISaveBroadcaster
    {
        ISaveState currentSaveState { get; }
        event Action saveStateSet;
        event Action saveChanged;
        event Action highscoreChanged;
        event Action coinsChanged;
        event Action totalCoinsCollectedChanged;
        event Action usedCharacterIdChanged;
        event Action usedSpaceshipIdChanged;
        event Action ownedCharacterIdsChanged;
        event Action ownedSpaceshipIdsChanged;
        event Action ownedGiftsChanged;
        event Action secondsPlayedChanged;
    }
}
