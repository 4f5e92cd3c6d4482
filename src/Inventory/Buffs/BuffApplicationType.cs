namespace Inventory.Buffs
{
	/// <summary>
	/// How a buff's amount combines with the value it changes. Buff data stores this by number.
	/// </summary>
	public enum BuffApplicationType
	{
		Additive = 0,
		Multiplicative = 1,
		Multiplier = 2,
		Percent = 3,
	}
}
