/*
 * Resource folder prefixes for store preview and closeup sprites; the store commands also write
 * these paths inline.
 */
namespace UI.Store
{
	public class StoreConstants
	{
		public const string CLOSEUP_SPRITE_RESOURCE_PATH = "Store/PurchaseCloseup/";

		public const string PREVIEW_SPRITE_RESOURCE_PATH = "Store/PurchasePreview/";
	}
}
