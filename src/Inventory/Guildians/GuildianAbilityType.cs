namespace Inventory.Guildians
{
	/// <summary>
	/// Guildian catalog data lists abilities by number, so the values must not change.
	/// </summary>
	public enum GuildianAbilityType
	{
		BossAttack = 0,
		NonBossAttack = 1,
		DefendAll = 2,
		HealAll = 3,
		NodeGoldReward = 4,
		XpBoost = 5,
		PrestigeAttack = 6,
		HealAllToFullOnDeath = 7,
		DeflectAllDamage = 8,
		AttackOnDeath = 9,
		Sidekick = 10,
		CriticalAttack = 11,
		MultFinalNodeGold = 12,
		MultFinalNodeXP = 13,
		EnemyCountDamageMult = 14,
		ExploreAll = 15,
		Radar = 16,
	}
}
