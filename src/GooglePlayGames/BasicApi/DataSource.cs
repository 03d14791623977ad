using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The preferred source from which to retrieve data.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// May return cached data without contacting the server.
        /// </summary>
        ReadCacheOrNetwork,
        /// <summary>
        /// Always asks the server.
        /// </summary>
        ReadNetworkOnly
    }
}
