/*
 * One resolved purchase entry, holding the catalog ID, the instance ID (empty for a bundle itself)
 * and two use counts that default to 1 when unknown.
 */
namespace UI.Store
{
	public struct PurchasedItem
	{
		public string ID;

		public string InstanceID;

		public int UsesIncrementedBy;

		public int RemainingUses;

		public PurchasedItem(string id, string instanceID, int usesIncrementedBy, int remainingUses)
		{
			ID = id;
			InstanceID = instanceID;
			UsesIncrementedBy = usesIncrementedBy;
			RemainingUses = remainingUses;
		}
	}
}
