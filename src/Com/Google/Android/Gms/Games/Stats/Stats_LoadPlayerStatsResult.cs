/*
 * Result subtype that also exposes PlayerStats through getPlayerStats.
 */
namespace Com.Google.Android.Gms.Games.Stats
{
	using Com.Google.Android.Gms.Common.Api;
	
	public interface Stats_LoadPlayerStatsResult : Result
	{
		Com.Google.Android.Gms.Games.Stats.PlayerStats  getPlayerStats();
	}
}
