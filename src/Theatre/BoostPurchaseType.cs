namespace Theatre
{
	/// <summary>
	/// How a theatre boost was paid for; analytics report it by name.
	/// </summary>
	public enum BoostPurchaseType
	{
		Gem,
		AdWatch,
	}
}
