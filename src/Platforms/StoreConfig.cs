namespace Platforms
{
	/// <summary>
	/// Which PlayFab store the game sells from, and the catalog version that store belongs to
	/// (known once the store is loaded; the catalog-dependent services send it with their calls).
	/// </summary>
	public class StoreConfig
	{
		public string StoreId { get; private set; }
		public string CatalogVersion { get; internal set; }

		public StoreConfig(string storeId)
		{
			StoreId = storeId;
		}
	}
}
