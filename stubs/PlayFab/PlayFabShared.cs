// Stand-in for the PlayFab SDK's shared types: PlayFabSettings (the title the client talks to),
// PlayFabError and the PlayFabErrorCode values that the game checks or the server stand-in answers.
namespace PlayFab
{
	public static class PlayFabSettings
	{
		/// <summary>Picks the title whose data file (PlayFab/Titles/&lt;TitleId&gt;.json) the server answers from.</summary>
		public static string TitleId;
	}

	public enum PlayFabErrorCode
	{
		UnknownError,
		InternalServerError,
		InvalidParams,
		InvalidTitleId,
		NotAuthenticated,
		AccountNotFound,
		AccountNotLinked,
		AccountAlreadyLinked,
		LinkedAccountAlreadyClaimed,
		LinkedDeviceAlreadyClaimed,
		ItemNotFound,
		ItemNotOwned,
		InsufficientFunds,
		WrongVirtualCurrency,
		WrongPrice,
		StoreNotFound,
		CatalogNotConfigured,
		InvalidReceipt,
		ReceiptAlreadyUsed
	}

	public class PlayFabError
	{
		public int HttpCode;
		public PlayFabErrorCode Error;
		public string ErrorMessage;
	}
}
