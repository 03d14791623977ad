/*
 * Holds the persistent player data and serializes it with Newtonsoft.Json through private fields
 * marked JsonProperty. The public properties are JsonIgnore, so each value is written once under a
 * fixed key. Most setters store the value and then invoke a matching public Action field, which
 * SaveBroadcaster assigns to turn field changes into its events; these Action fields are left out
 * of the JSON. The free gift timing and counter properties and firstBootTime have no callbacks.
 * Field initializers supply the defaults for a new save and for any key missing from loaded JSON.
 */
using System;
using System.Collections.Generic;
using Beldaria.Logging;
using Beldaria.Utility;
using Newtonsoft.Json;
using ProjectSwing.Gifts.Backend;
using UnityEngine;

namespace ProjectSwing.Platforms
{
    /// <summary>
    /// Contains all persistent values the player is able to collect at a level.
    /// </summary>
    public class SaveState : ISaveState
    {
        /// <summary>
        /// The JSON key names are the stored file format; renaming one makes older saves load the
        /// default for that field.
        /// </summary>
        [JsonProperty("highscore")] private int _highscore;
        /// <summary>
        /// A plain Action field rather than an event, so assigning it replaces any previous
        /// handler; SaveBroadcaster relies on this to detach and rewire.
        /// </summary>
        [JsonIgnore] public Action highscoreChanged;

        [JsonProperty("totalCoinsCollected")] private int _totalCoinsCollected;
        [JsonIgnore] public Action totalCoinsCollectedChanged;

        [JsonProperty("coins")] private int _coins;
        [JsonIgnore] public Action coinsChanged;

        [JsonIgnore] public Action usedCharacterIdChanged;

        [JsonIgnore] public Action usedSpaceshipIdChanged;
        [JsonIgnore] public Action ownedCharacterIdsChanged;
        [JsonIgnore] public Action ownedSpaceshipIdsChanged;
        [JsonIgnore] public Action ownedGiftsChanged;
        [JsonProperty("secondsPlayed")] private double _secondsPlayed;
        [JsonIgnore] public Action secondsPlayedChanged;

        [JsonProperty("usedCharacterId")] private string _usedCharacterId = "character01";
        [JsonProperty("usedSpaceshipId")] private string _usedSpaceshipId = "ship01";
        /// <summary>
        /// A fresh save owns exactly the starting character and ship that it has selected.
        /// </summary>
        [JsonProperty("ownedCharacterIds")] private string[] _ownedCharacterIds = {"character01"};
        [JsonProperty("ownedSpaceshipIds")] private string[] _ownedSpaceshipIds = {"ship01"};

        [JsonProperty("ownedGifts")]
        private Dictionary<GiftType, int> _ownedGifts = new Dictionary<GiftType, int>();

        [JsonProperty("lastFreeGiftTimeServer")]
        private DateTime _lastFreeGiftTimeServer = DateTime.MinValue;

        [JsonProperty("lastFreeGiftTimeLocal")]
        private DateTime _lastFreeGiftTimeLocal = DateTime.MinValue;

        [JsonProperty("freeGiftsReceived")]
        private int _freeGiftsReceived = 0;
        
        /// <summary>
        /// Taken from the local clock when the object is constructed; a loaded save that has this
        /// key replaces it with the stored value. There is no setter.
        /// </summary>
        [JsonProperty("firstBootTime")]
        private DateTime _firstBootTime = DateTime.Now;

        [JsonIgnore]
        public int highscore
        {
            get => _highscore;
            // Like every notifying setter here, this stores the value before the callback so
            // handlers read the new value, and it notifies even when the value is unchanged.
            set
            {
                _highscore = value;
                highscoreChanged.SafeInvoke();
            }
        }

        [JsonIgnore]
        public int totalCoinsCollected
        {
            get => _totalCoinsCollected;
            set
            {
                _totalCoinsCollected = value;
                totalCoinsCollectedChanged.SafeInvoke();
            }
        }

        [JsonIgnore]
        public int coins
        {
            get => _coins;
            set
            {
                _coins = value;
                coinsChanged.SafeInvoke();
            }
        }

        [JsonIgnore]
        public string usedCharacterId
        {
            get => _usedCharacterId;
            set
            {
                _usedCharacterId = value;
                usedCharacterIdChanged.SafeInvoke();
            }
        }

        [JsonIgnore]
        public string usedSpaceshipId
        {
            get => _usedSpaceshipId;
            set
            {
                _usedSpaceshipId = value;
                usedSpaceshipIdChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// The array and dictionary setters notify only when the whole value is replaced; changing
        /// elements in place through the getter is saved but raises no callback.
        /// </summary>
        [JsonIgnore]
        public string[] ownedCharacterIds
        {
            get => _ownedCharacterIds;
            set
            {
                _ownedCharacterIds = value;
                ownedCharacterIdsChanged.SafeInvoke();
            }
        }

        [JsonIgnore]
        public string[] ownedSpaceshipIds
        {
            get => _ownedSpaceshipIds;
            set
            {
                _ownedSpaceshipIds = value;
                ownedSpaceshipIdsChanged.SafeInvoke();
            }
        }

        [JsonIgnore]
        public Dictionary<GiftType, int> ownedGifts
        {
            get => _ownedGifts;
            set
            {
                _ownedGifts = value;
                ownedGiftsChanged.SafeInvoke();
            }
        }

        [JsonIgnore]
        public double secondsPlayed
        {
            get => _secondsPlayed;
            set
            {
                _secondsPlayed = value;
                secondsPlayedChanged.SafeInvoke();
            }
        }

        /// <summary>
        /// These have no callback, so changing them raises no broadcaster event; they reach storage
        /// with the next periodic write of the whole state.
        /// </summary>
        [JsonIgnore]
        public DateTime lastFreeGiftTimeServer 
        {
            get => _lastFreeGiftTimeServer;
            set => _lastFreeGiftTimeServer = value;
        }
        
        [JsonIgnore]
        public DateTime lastFreeGiftTimeLocal 
        {
            get => _lastFreeGiftTimeLocal;
            set => _lastFreeGiftTimeLocal = value;
        }

        [JsonIgnore]
        public int freeGiftsReceived 
        {
            get => _freeGiftsReceived;
            set => _freeGiftsReceived = value;
        }
        
        [JsonIgnore]
        public DateTime firstBootTime => _firstBootTime;

        /// <summary>
        /// Deserializes through the default constructor, so the field initializers fill in any keys
        /// the JSON lacks.
        /// </summary>
        public static SaveState FromJson(string json)
        {
            return json.FromJson<SaveState>();
        }
    }
}
