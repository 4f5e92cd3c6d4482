namespace Inventory.Guildians
{
	public static class GuildianTypes
	{
		/// <summary>
		/// The guildian the card collection opens on by default.
		/// </summary>
		public const GuildianType LUKEY_THE_LEUCORRHUS = GuildianType.Explorer;
	}
}
