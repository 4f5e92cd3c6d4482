/*
 * Dispatches ItemEarned tutorial actions when the inventory service reports a granted item whose
 * ID equals an action's Param1; it subscribes in its constructor, so InventoryService must already
 * be registered.
 */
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

    /// <summary>
    /// Every incomplete matching action is dispatched, so two actions naming the same item both
    /// fire.
    /// </summary>
    private void OnItemGranted(Net.Services.Inventory.RawGrantedItem rawGrantedItem)
    {
      if (hasListeners())
      {
        for (int i = 0; i < TutorialActionModels.Count; i++)
        {
          if (!playerTutorialProgressData.IsStepComplete(TutorialActionModels[i].TutorialStep) &&
             TutorialActionModels[i].TutorialActionType == TutorialActionType.ItemEarned &&
             TutorialActionModels[i].Param1 == rawGrantedItem.ItemID)
          {
            dispatchTutorialBlock(TutorialActionModels[i]);
          }
        }
      }
    }
  }
}
