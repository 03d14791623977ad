using JetBrains.Annotations;
using Newtonsoft.Json;


namespace ProjectSwing.Settings
{
    /// <summary>
    /// All four fields are required; deserialising JSON that lacks any of them throws rather than
    /// defaulting to zero.
    /// </summary>
    public class GameSettings
    {
        /// <summary> The seconds played before showing ads </summary>
        [JsonProperty("secondsPlayedBeforeAds", Required = Required.Always)]
        public float secondsPlayedBeforeAds { get; private set; }

        /// <summary> The time between ads in seconds </summary>
        [JsonProperty("secondsBetweenAds", Required = Required.Always)]
        public float secondsBetweenAds { get; private set; }

        /// <summary> The time since startup before showing any ads </summary>
        [JsonProperty("secondsSinceStartupBeforeAds", Required = Required.Always)]
        public float secondsSinceStartupBeforeAds { get; private set; }

        /// <summary> The time in seconds between each opt in gift gotten </summary>
        [JsonProperty("secondsBetweenOptInGifts", Required = Required.Always)]
        public float secondsBetweenOptInGifts { get; private set; }
    }
}
