/*
 * Declares a result that carries PlayerStats alongside its inherited Status.
 */
namespace Com.Google.Android.Gms.Games.Stats {

public interface Stats_LoadPlayerStatsResult : global::Com.Google.Android.Gms.Common.Api.Result {

	PlayerStats getPlayerStats();
}

}
