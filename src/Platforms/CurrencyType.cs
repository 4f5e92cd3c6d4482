namespace Platforms
{
	/// <summary>
	/// What a store extension sells for: real money through the platform's billing, or virtual
	/// currency through PlayFab.
	/// </summary>
	public enum CurrencyType
	{
		Virtual,
		Real
	}
}
