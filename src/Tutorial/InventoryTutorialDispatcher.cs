using Net.Services.Inventory;

namespace Tutorial
{
  public class InventoryTutorialDispatcher : TutorialDispatcherBase
  {
    public InventoryTutorialDispatcher()
    {
      InventoryService inventoryService = DIFramework.AppContext.Container.GetRegisteredInstance<InventoryService>();
      inventoryService.ItemGranted += OnItemGranted;
    }

    public override string DataResourceSubFolder { get { return "Inventory/"; } }

    private void OnItemGranted(Net.Services.Inventory.RawGrantedItem rawGrantedItem)
    {
      if (hasListeners())
      {
        for (int i = 0; i < TutorialActionModels.Count; i++)
        {
          // Matches by item ID only. Completed steps are not filtered here, so every later grant
          // of the item dispatches again.
          if (TutorialActionModels[i].TutorialActionType == TutorialActionType.ItemEarned &&
             TutorialActionModels[i].Param1 == rawGrantedItem.ItemID)
          {
            dispatchTutorialBlock(TutorialActionModels[i]);
          }
        }
      }
    }
  }
}
