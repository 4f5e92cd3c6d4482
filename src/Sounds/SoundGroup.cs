namespace Sounds
{
	/// <summary>
	/// A scene's set of ambient sounds, each on its own audio bus. DEFAULT means no scene group is
	/// active.
	/// </summary>
	public enum SoundGroup
	{
		DEFAULT,
		City,
		Vault,
		Forge,
		GuildianRuins,
		CardCastle,
		Zone,
		WorldMap,
	}
}
