/*
 * Tracks two kinds of inventory achievement: HaveGold, checked by a coroutine that polls the
 * player's gold every five seconds, and GotItemRare, checked whenever a rare buff card is added.
 * Both paths set the model's indicator value, raise the update through the base class and mark the
 * model completed. Constructing this class needs PlayerModel and CoRoutineRunner to be registered.
 */
namespace GuildQuestAchievements.Dispatchers {
  using System.Collections.Generic;

  using Rarity;

  using Inventory;
  using Inventory.BuffCards;

  using Player;

  using DIFramework;
  using CoRoutine;
  using UnityEngine;


  public class PlayerInventoryAchievementDispatcher : GuildQuestAchievementDispatcherBase {
    const int TIME_BETWEEN_GOLD_CHECKS = 5;
    InventoryModel playerInventoryModel;

    public override string DataResourceSubFolder { get { return "Inventory/"; } }

    public PlayerInventoryAchievementDispatcher() {
      playerInventoryModel = AppContext.Container.GetRegisteredInstance<Player.PlayerModel>().InventoryModel;
      playerInventoryModel.ItemAdded += PlayerGainedItem;

      AppContext.Container.GetRegisteredInstance<CoRoutineRunner>().StartCoroutine(WatchPlayersGold());
    }


    System.Collections.IEnumerator WatchPlayersGold() {
      while(true) {
        yield return new WaitForSeconds(TIME_BETWEEN_GOLD_CHECKS);
        // Completion is read before this pass marks anything, so the coroutine stops on the pass
        // after the last achievement completes; with no models loaded, it stops after the first
        // wait.
        bool allComplete = true;
        for(int i = 0; i < AchievementModels.Count; i++) {
          allComplete &= AchievementModels[i].completed;

          if(!AchievementModels[i].completed &&
            AchievementModels[i].AchievementActionType == AchievementActionType.HaveGold &&

            playerInventoryModel.GoldCurrencyAmount - (double)AchievementModels[i].Requrement > 0) {
            // complete the achievement
            AchievementModels[i].indicateValue = AchievementModels[i].maxValue;
            dispatchUpdate(AchievementModels[i]);
            AchievementModels[i].completed = true;
          }
        }
        if(allComplete) {
          yield break;
        }
      }
    }

    void PlayerGainedItem(ItemModel itemModel) {
      if(itemModel is BuffCardItemModel) {
        if((itemModel as BuffCardItemModel).RarityType == RarityType.Rare) {
          int numRareCards = 0;
          // Counts every inventory item of Rare rarity, not only buff cards.
          for(int i = 0; i < playerInventoryModel.AllItems.Count; i++) {
            if(playerInventoryModel.AllItems[i].RarityType == RarityType.Rare) {
              numRareCards++;
            }
          }

          for(int i = 0; i < AchievementModels.Count; i++) {
            // If they're doing the achievement and this card is rare
            if(!AchievementModels[i].completed &&
              AchievementModels[i].AchievementActionType == AchievementActionType.GotItemRare) {
              // if we're tracking with an indicator value consider good enough if it equals
              if(AchievementModels[i].indicateValue != 0 && (int)AchievementModels[i].indicateValue == numRareCards) {
                dispatchUpdate(AchievementModels[i]);
                // if we have enough then it's done
              } else if((int)AchievementModels[i].maxValue <= numRareCards) {

                AchievementModels[i].indicateValue = (uint)numRareCards;

                dispatchUpdate(AchievementModels[i]);
                AchievementModels[i].completed = true;
              }
            }
          }
        }
      }
    }

    public override void ForceCheckAchievements() {

    }
  }
}
