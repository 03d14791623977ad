/*
 * Holds the game config as deserialized from JSON. Both the shop and gameSettings keys are marked
 * Required.Always, so Json.NET fails deserialization if either is missing or null.
 */
using Newtonsoft.Json;
using ProjectSwing.Settings;
using ProjectSwing.Shop.Backend;
using Random = UnityEngine.Random;

namespace ProjectSwing.Platforms
{
    public class GameConfigModel
    {
        [JsonProperty("shop", Required = Required.Always)]
        public ShopModel shop { get; private set; }
    
        [JsonProperty("gameSettings", Required = Required.Always)]
        public GameSettings gameSettings { get; private set; }
    }
}
