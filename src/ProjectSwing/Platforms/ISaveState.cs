/*
 * Contract for player progress: score and coins, the equipped and owned characters and spaceships
 * by id, gift counts per GiftType, time played, two free-gift timestamps (server and local) and a
 * free-gift counter; firstBootTime is read-only.
 */
using System;
using System.Collections.Generic;
using ProjectSwing.Gifts.Backend;

namespace ProjectSwing.Platforms
{
    public interface ISaveState
    {
        int highscore { get; set; }
        int coins { get; set; }
        int totalCoinsCollected { get; set; }
        string usedCharacterId { get; set; }
        string usedSpaceshipId { get; set; }
        string[] ownedCharacterIds { get; set; }
        string[] ownedSpaceshipIds { get; set; }
        Dictionary<GiftType, int> ownedGifts { get; set; }
        double secondsPlayed { get; set; }
        DateTime lastFreeGiftTimeServer { get; set; }
        DateTime lastFreeGiftTimeLocal { get; set; }
        int freeGiftsReceived { get; set; }
        System.DateTime firstBootTime { get; }
    }
}
