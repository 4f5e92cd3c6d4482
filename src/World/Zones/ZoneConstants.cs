/*
 * Builds per-zone description tokens by appending the index to a fixed prefix, e.g. index 3 yields
 * "zone.description.3".
 */
namespace World.Zones
{
	public class ZoneConstants
	{
		public const string ZONE_DESCRIPTION_TOKEN_PREFIX = "zone.description.";
		
		public static string GetDescriptionTokenByIndex(int zoneIndex)
		{
			return ZONE_DESCRIPTION_TOKEN_PREFIX + zoneIndex.ToString();
		}
	}
}
