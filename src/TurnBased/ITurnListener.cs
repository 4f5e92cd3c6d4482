namespace TurnBased
{
	/// <summary>
	/// Receives each turn from a TurnDispatcher it was added to.
	/// </summary>
	public interface ITurnListener
	{
		void onNextTurnStarted();
	}
}
