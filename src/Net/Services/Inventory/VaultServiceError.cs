namespace Net.Services.Inventory
{
	public enum VaultServiceError
	{
		InternalServerError,
		ContainerNotOwned,
		VaultContainerNotFound,
		ChestMeltingFailed,
	}
}
