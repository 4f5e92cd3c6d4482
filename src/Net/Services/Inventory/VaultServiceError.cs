/*
 * Error values for vault requests, from server errors to a failed chest melt.
 */
namespace Net.Services.Inventory
{
	public enum VaultServiceError
	{
		InternalServerError,
		ContainerNotOwned,
		ChestMeltingFailed,
	}
}
