// Stand-in for the Google Play services Java bindings (Com.Google.Android.Gms) that the src/Com fragments name; declarations only.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }

    public class GoogleApiClient
    {
    }

    public class PendingResult<R> where R : Result
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface PlayerStats
    {
    }

    public abstract class Stats_LoadPlayerStatsResultObject : Stats_LoadPlayerStatsResult
    {
        public abstract global::Com.Google.Android.Gms.Common.Api.Status getStatus();
        public abstract PlayerStats getPlayerStats();
    }
}
