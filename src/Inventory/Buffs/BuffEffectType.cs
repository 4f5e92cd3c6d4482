namespace Inventory.Buffs
{
	/// <summary>
	/// Buff data stores this by number. Default means no particular effect (and, as a filter,
	/// every effect).
	/// </summary>
	public enum BuffEffectType
	{
		Default = 0,
		Attack = 1,
		Defense = 2,
		Explore = 3,
		Heal = 4,
		MaxHitPoints = 5,
		GoldCurrency = 6,
		Speed = 7,
		DirectDamage = 8,
		Experience = 9,
	}
}
