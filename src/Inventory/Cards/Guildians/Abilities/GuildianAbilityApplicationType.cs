namespace Inventory.Cards.Guildians.Abilities
{
	/// <summary>
	/// How an ability's amount takes effect.
	/// </summary>
	public enum GuildianAbilityApplicationType
	{
		Additive,
		Multiplicative,
		PrestigeMultiplicative,
		Proc,
		AlwaysAppliedInFull,
	}
}
