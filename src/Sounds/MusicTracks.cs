namespace Sounds
{
	/// <summary>
	/// Scene music; each zone difficulty has its own track.
	/// </summary>
	public enum MusicTracks
	{
		ZoneNormal,
		ZoneStalwart,
		ZoneHardy,
		ZoneBrawny,
		ZoneMighty,
		ZoneSupreme,
		Vault,
		Forge,
		GuildianRuins,
		City,
	}
}
