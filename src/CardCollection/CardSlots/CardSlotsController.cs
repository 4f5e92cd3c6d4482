/*
 * Drives the card-slot panel for one zone key or one guildian at a time. At construction it caches
 * every catalog slot group, split into guildian and quest lists, along with every catalog slot and
 * the player's owned groups and slots. showSlots uses those caches to pick the matching group,
 * show it as locked, or fill the list view with its slots and their cards. Equipping, ejecting and
 * card upgrades each update the slot model, the equipment service or buffs, and the view, then
 * refresh the guildian stats. The two counters and itemAssociatedToCurrentSlots describe only the
 * group shown last, so ShowSlotsForZone or ShowSlotsForGuildian has to run before those handlers.
 * Destroy removes the view and message-broker subscriptions.
 */
using UnityEngine;

using DIFramework;
using Player;
using Inventory;
using Inventory.BuffCards;
using Inventory.BuffCards.Commands;
using Inventory.Guildians;
using Services.Equipment;
using UniRx;
using System;
using System.Collections.Generic;
using CardCollection.CardSlots.SlotGroupStats;
using Sounds;
using Inventory.ZoneKeys;

namespace CardCollection.CardSlots
{
    public class CardSlotsController
    {
        /// <summary>
        /// Raised at the end of onCardEjected with the card that left its slot, after the model,
        /// equipment service and stats are updated; Destroy drops all subscribers.
        /// </summary>
        public event Action<BuffCardItemModel> CardEjectedFromSlot;

        private CardSlotsView cardSlotsView;

        private CatalogModel catalogModel;
        private PlayerModel playerModel;
        private EquipmentService equipmentService;

        /// <summary>
        /// Catalog groups whose accepted buff target types include any guildian type; because of
        /// the else-if in setupLists, a group accepting both guildian and quest types lands only
        /// here.
        /// </summary>
        private List<BuffCardSlotGroupItemModel> allCatalogGuildianSlotGroupModels = new List<BuffCardSlotGroupItemModel>();
        /// <summary>
        /// Catalog groups accepting a quest target type but no guildian type; groups accepting
        /// neither kind are in no list.
        /// </summary>
        private List<BuffCardSlotGroupItemModel> allCatalogQuestSlotGroupModels = new List<BuffCardSlotGroupItemModel>();

        /// <summary>
        /// Every catalog slot by ID. showSlots indexes it directly, so a group listing a slot ID
        /// that is absent here throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, BuffCardSlotItemModel> allCatalogSlotIDsToModels = new  Dictionary<string, BuffCardSlotItemModel>();
        /// <summary>
        /// Groups the player owns; showSlots treats a group as locked when its ID is not a key
        /// here.
        /// </summary>
        private Dictionary<string, BuffCardSlotGroupItemModel> playerOwnedSlotGroupIDToModel = new Dictionary<string, BuffCardSlotGroupItemModel>();
        /// <summary>
        /// Slots the player owns; a slot counts as unlocked only when its ID is a key here.
        /// </summary>
        private Dictionary<string, BuffCardSlotItemModel> playerOwnedSlotIDToModel = new Dictionary<string, BuffCardSlotItemModel>();

        /// <summary>
        /// Counts the unlocked slots of the group shown last, and showSlots resets it; when it
        /// equals numOccupiedSlots, EquipCardToFirstFreeSlot refuses.
        /// </summary>
        private int numUnlockedSlots;
        private int numOccupiedSlots;

        private IDisposable cardUpgradeDisposable;
        private SlotGroupStatsController slotGroupStatsController;

        /// <summary>
        /// Zone key or guildian whose slots are shown. Its ItemType decides whether equip, eject
        /// and upgrade refresh the guildian stats.
        /// </summary>
        private ItemModel itemAssociatedToCurrentSlots;


        /// <summary>
        /// The view event is subscribed before the caches are built. setupLists needs catalogModel
        /// and playerModel, so it runs only after both are resolved from AppContext.
        /// </summary>
        public CardSlotsController(CardSlotsView cardSlotsView)
        {
            this.cardSlotsView = cardSlotsView;
            this.cardSlotsView.CardSlotListView.CardEjected += onCardEjected;

            this.catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
            this.playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
            this.equipmentService = AppContext.Container.GetRegisteredInstance<EquipmentService>();

            this.slotGroupStatsController = new SlotGroupStatsController(this.cardSlotsView.SlotGroupStatsView);

            this.setupLists();

            // Kept so Destroy can end the subscription; until then, every CardUpgradedEvent
            // reaches onCardUpgraded.
            this.cardUpgradeDisposable = MessageBroker.Default.Receive<CardUpgradedEvent>().Subscribe(this.onCardUpgraded);
        }

        /// <summary>
        /// Refreshes the text of an upgraded card only if it sits in a slot whose view is cached.
        /// An upgraded card that is not slotted, or whose slot has no view, leaves the panel
        /// untouched.
        /// </summary>
        private void onCardUpgraded(CardUpgradedEvent evt)
        {
            BuffCardSlotItemModel slotContainingCard = CardCollectionConstants.GetSlotContainingCard(evt.BuffCardItemModel.ID);

            if (slotContainingCard == null)
            {
                return;
            }

            CardSlotListElemView listElemView = this.cardSlotsView.CardSlotListView.GetListElemViewBySlotID(slotContainingCard.ID);

            if (listElemView == null)
            {
                return;
            }

            ItemCardView itemCardView = listElemView.ItemCardView;
            itemCardView.SetTitle(evt.BuffCardItemModel.Name);
            itemCardView.SetDescription(evt.BuffCardItemModel.Description);

            // Have to update the image in case the workshop level was upped
            listElemView.UpdateDetailsButtonImage();

            // Only guildian stats include card buffs. Zone stats are quest counts, so they are not
            // rebuilt.
            if (this.itemAssociatedToCurrentSlots.ItemType == ItemType.Guildian)
            {
                this.slotGroupStatsController.ShowStatsForGuildian(this.itemAssociatedToCurrentSlots as GuildianItemModel);
            }
        }

        /// <summary>
        /// Shared by the view's eject click and ForceEjectCard. In order, it clears the view,
        /// empties the slot model, undoes the buff through UnequipCardBuffCMD, updates the
        /// equipment service, refreshes the stats, plays a sound and raises CardEjectedFromSlot.
        /// The view argument may be null, and then only the view steps are skipped.
        /// </summary>
        private void onCardEjected(CardSlotListElemView cardSlotListElemView, BuffCardItemModel ejectedCardModel, BuffCardSlotItemModel emptiedSlotModel)
        {
            if (cardSlotListElemView != null)
            {
                // Counted down only when the slot belongs to the shown group, since the counters
                // cover that group alone; a hidden view is left over from a group shown earlier.
                if (cardSlotListElemView.gameObject.activeSelf)
                {
                    this.numOccupiedSlots--;
                }
                cardSlotListElemView.Clear();
            }

            // The slot model is emptied before the service and stats calls, so a stats rebuild no
            // longer counts this card.
            emptiedSlotModel.CardItemModel = null;

            UnequipCardBuffCMD cmd = new UnequipCardBuffCMD(ejectedCardModel);
            cmd.Execute();

            // The equipment service is addressed by the slot's InstanceID, not its catalog ID, as
            // in onEquippedCardSpawned.
            this.equipmentService.RemoveCardFromSlot(emptiedSlotModel.InstanceID, "-1");

            if (this.itemAssociatedToCurrentSlots.ItemType == ItemType.Guildian)
            {
                this.slotGroupStatsController.ShowStatsForGuildian(this.itemAssociatedToCurrentSlots as GuildianItemModel);
            }

            SoundController.PlaySoundClip("Pick Up Card");

            if (this.CardEjectedFromSlot != null)
            {
                this.CardEjectedFromSlot(ejectedCardModel);
            }
        }

        /// <summary>
        /// Must be called before the controller is dropped. Otherwise the view keeps calling
        /// onCardEjected and the broker keeps calling onCardUpgraded.
        /// </summary>
        public void Destroy()
        {
            this.cardSlotsView.CardSlotListView.CardEjected -= this.onCardEjected;
            this.CardEjectedFromSlot = null;

            this.cardUpgradeDisposable.Dispose();
            this.slotGroupStatsController.Destroy();

            this.itemAssociatedToCurrentSlots = null;
        }

        /// <summary>
        /// Builds the lookup caches once. Dictionary.Add throws on a duplicate ID, so each catalog
        /// slot and each owned group or slot must have a unique ID. The player lists are checked
        /// for null, but the catalog lists are not.
        /// </summary>
        private void setupLists()
        {
            // Cache all the slot group models from the catalog
            List<ItemModel> cachedAllCatalogBuffCardSlotGroups = this.catalogModel.GetAllItemsOfType<BuffCardSlotGroupItemModel>();
            for (int i = 0; i < cachedAllCatalogBuffCardSlotGroups.Count; i++)
            {
                BuffCardSlotGroupItemModel buffCardSlotGroupItemModel = cachedAllCatalogBuffCardSlotGroups[i] as BuffCardSlotGroupItemModel;
                // Guildian types are tested first, so a group matching both kinds is treated as a
                // guildian group.
                if (buffCardSlotGroupItemModel.AcceptsAnyOfBuffTargetType(CardCollectionConstants.GUILDIAN_BUFF_TARGET_TYPES))
                {
                    this.allCatalogGuildianSlotGroupModels.Add(buffCardSlotGroupItemModel);
                }
                else if (buffCardSlotGroupItemModel.AcceptsAnyOfBuffTargetType(CardCollectionConstants.QUEST_BUFF_TARGET_TYPES))
                {
                    this.allCatalogQuestSlotGroupModels.Add(buffCardSlotGroupItemModel);
                }
            }

            // Cache the slots for all slot groups in the catalog
            List<ItemModel> cachedAllCatalogBuffCardSlots = this.catalogModel.GetAllItemsOfType<BuffCardSlotItemModel>();
            for (int i = 0; i < cachedAllCatalogBuffCardSlots.Count; i++)
            {
                this.allCatalogSlotIDsToModels.Add(cachedAllCatalogBuffCardSlots[i].ID, cachedAllCatalogBuffCardSlots[i] as BuffCardSlotItemModel);
            }


            // Cache the slot groups that the player owns
            List<ItemModel> cachedPlayerOwnedBuffCardSlotGroups = this.playerModel.InventoryModel.GetAllItemsOfType<BuffCardSlotGroupItemModel>();
            if (cachedPlayerOwnedBuffCardSlotGroups != null)
            {
                for (int i = 0; i < cachedPlayerOwnedBuffCardSlotGroups.Count; i++)
                {
                    this.playerOwnedSlotGroupIDToModel.Add(cachedPlayerOwnedBuffCardSlotGroups[i].ID, cachedPlayerOwnedBuffCardSlotGroups[i] as BuffCardSlotGroupItemModel);
                }
            }

            // Cache the slots that the player owns
            List<ItemModel> cachedPlayerOwnedBuffCardSlots = this.playerModel.InventoryModel.GetAllItemsOfType<BuffCardSlotItemModel>();
            if (cachedPlayerOwnedBuffCardSlots != null)
            {
                for (int i = 0; i < cachedPlayerOwnedBuffCardSlots.Count; i++)
                {
                    this.playerOwnedSlotIDToModel.Add(cachedPlayerOwnedBuffCardSlots[i].ID, cachedPlayerOwnedBuffCardSlots[i] as BuffCardSlotItemModel);
                }
            }
        }

        /// <summary>
        /// Builds the zone ID from the index; for example, ZoneIndex 3 gives "zone3". That ID
        /// selects the quest group through TargetsZoneID and the ZoneModel for the stats.
        /// </summary>
        public void ShowSlotsForZone(ZoneKeyItemModel playerOwnedZoneKeyItemModel)
        {
            this.itemAssociatedToCurrentSlots = playerOwnedZoneKeyItemModel;
            string zoneID = "zone" + playerOwnedZoneKeyItemModel.ZoneIndex;
            this.showSlots(this.allCatalogQuestSlotGroupModels, zoneID, true);
            this.slotGroupStatsController.ShowStatsForZone(zoneID);
        }

        public void ShowSlotsForGuildian(GuildianItemModel playerOwnedGuildianItemModel)
        {
            this.itemAssociatedToCurrentSlots = playerOwnedGuildianItemModel;

            // The enum value goes through int, so a GuildianType whose value is 2 becomes "2".
            // showSlots wraps that string in a ConditionSubType and tests it against each slot.
            string guildianType = ((int)playerOwnedGuildianItemModel.GuildianType).ToString();
            this.showSlots(this.allCatalogGuildianSlotGroupModels, guildianType, false);
            this.slotGroupStatsController.ShowStatsForGuildian(playerOwnedGuildianItemModel);
        }

        /// <summary>
        /// Resets the counters, hides all list views, then takes the first group in list order that
        /// matches. A group the player does not own shows its Description as the unlock condition
        /// and lists no slots. An owned group lists every slot in CardSlotIDs order and counts the
        /// unlocked and occupied ones.
        /// </summary>
        private void showSlots(List<BuffCardSlotGroupItemModel> slotGroupModelList, string condition, bool conditionIsZoneID)
        {
            this.numOccupiedSlots = 0;
            this.numUnlockedSlots = 0;

            this.cardSlotsView.CardSlotListView.Clear();

            // Built only for the guildian path, where it is compared per slot; zone matching uses
            // the raw string.
            Unlocks.ConditionSubType subType = null;
            if (!conditionIsZoneID)
            {
                subType = new Unlocks.ConditionSubType(condition);
            }

            BuffCardSlotGroupItemModel targetSlotGroupItemModel = null;
           
            for (int i = 0; i < slotGroupModelList.Count; i++)
            {
                BuffCardSlotGroupItemModel buffCardSlotGroupItemModel = slotGroupModelList[i];

                if (conditionIsZoneID)
                {
                    if (buffCardSlotGroupItemModel.TargetsZoneID(condition))
                    {
                        targetSlotGroupItemModel = buffCardSlotGroupItemModel;
                        // This break leaves the outer loop; the hero search below also stops at
                        // the first matching group.
                        break;
                    }
                }
                else
                {
                    // A guildian group matches as soon as any one of its slots accepts the
                    // subtype; the inner break stops at that slot.
                    for (int j = 0; j < buffCardSlotGroupItemModel.CardSlotIDs.Length; j++)
                    {
                        if (this.allCatalogSlotIDsToModels[buffCardSlotGroupItemModel.CardSlotIDs[j]].AcceptsBuffTargetSubType(subType))
                        {
                            targetSlotGroupItemModel = buffCardSlotGroupItemModel;
                            break;
                        }
                    }

                    if (targetSlotGroupItemModel != null)
                    {
                        break;
                    }
                }        
            }

            bool locked = !this.playerOwnedSlotGroupIDToModel.ContainsKey(targetSlotGroupItemModel.ID);

            if (locked)
            {
                this.cardSlotsView.SetLocked(locked, targetSlotGroupItemModel.Description);
                return;
            }

            // No text is passed, so the unlock container is hidden and its previous text stays in
            // it.
            this.cardSlotsView.SetLocked(false);

            for (int i = 0; i < targetSlotGroupItemModel.CardSlotIDs.Length; i++)
            {
                BuffCardSlotItemModel slotModel;
                // An owned slot uses the player's model, which carries the equipped card. For a
                // slot that is not owned, the catalog model is fetched so it can still be shown,
                // with its Description as the unlock condition.
                bool unlocked = this.playerOwnedSlotIDToModel.TryGetValue(targetSlotGroupItemModel.CardSlotIDs[i], out slotModel);
                string unlockConditionText = null;

                if (!unlocked)
                {
                    slotModel = this.catalogModel.GetItemByID(targetSlotGroupItemModel.CardSlotIDs[i]) as BuffCardSlotItemModel;
                    unlockConditionText = slotModel.Description;
                }
                else
                {
                    this.numUnlockedSlots++;
                }
               
                // AddSlot reuses a hidden view or creates one, so views appear in the same order
                // as CardSlotIDs.
                CardSlotListElemView listElemView = this.cardSlotsView.CardSlotListView.AddSlot(slotModel);
                listElemView.SetLocked(!unlocked, unlockConditionText);

                if (unlocked)
                {
                    if (slotModel.CardItemModel != null)
                    {
                        UnityEngine.Debug.Log("Slot contains card: " + slotModel.CardItemModel.Name);
                        this.numOccupiedSlots++;

                        // listElemView is declared inside the loop, so each callback captures its
                        // own slot's view. A null spawn origin is passed here, whereas
                        // EquipCardToFirstFreeSlot passes one.
                        SpawnBuffCardViewCMD spawnBuffCardViewCmd = new SpawnBuffCardViewCMD(slotModel.CardItemModel, "AdditiveScene",
                            0, null,
                            (ItemCardView itemCardView, BuffCardItemModel buffCardItemModel) =>
                        {
                            listElemView.SetDataAndMeshView(buffCardItemModel, itemCardView, null);
                        }
                        );

                        spawnBuffCardViewCmd.Execute();
                    }
                }
            }

        }


        /// <summary>
        /// Returns null when no unlocked slot is free. The counter rises before the card view is
        /// spawned, so the slot stays reserved even if the callback comes later. For example, with
        /// 3 unlocked and 2 occupied slots, the first call passes and sets occupied to 3, and the
        /// next call returns null. The returned model is the first free slot at call time, and the
        /// callback fills the first free view.
        /// </summary>
        public BuffCardSlotItemModel EquipCardToFirstFreeSlot(BuffCardItemModel buffCardItemModel, Transform viewSpawnOrigin)
        {
            if (this.numOccupiedSlots == this.numUnlockedSlots)
            {
                return null;
            }

            this.numOccupiedSlots++;

            BuffCardSlotItemModel firstFreeSlotModel = this.cardSlotsView.CardSlotListView.GetFirstFreeSlot();

            SpawnBuffCardViewCMD spawnBuffCardViewCmd = new SpawnBuffCardViewCMD(buffCardItemModel, "AdditiveScene", 0, null,
                (ItemCardView itemCardView, BuffCardItemModel spawnedCardItemModel) =>
            {
                this.onEquippedCardSpawned(itemCardView, spawnedCardItemModel, viewSpawnOrigin);
            }
            );

            spawnBuffCardViewCmd.Execute();

            return firstFreeSlotModel;
        }

        /// <summary>
        /// Turns off the rim effect and places the card in the first unlocked, empty view. It then
        /// writes the card into that slot's model, tells the equipment service, and applies the
        /// card's buff to the player.
        /// </summary>
        private void onEquippedCardSpawned(ItemCardView itemCardView, BuffCardItemModel buffCardItemModel, Transform viewSpawnOrigin)
        {
            itemCardView.SetRimEffectEnabled(false);
            CardSlotListElemView cardSlotListElemView = this.cardSlotsView.CardSlotListView.EquipToFirstFreeSlot(buffCardItemModel, itemCardView, viewSpawnOrigin);
            cardSlotListElemView.BuffCardSlotItemModel.CardItemModel = buffCardItemModel;

            this.equipmentService.EquipCardToSlot(cardSlotListElemView.BuffCardSlotItemModel.InstanceID, buffCardItemModel.ID);
            this.playerModel.ActiveItemBuffsCollection.ApplyBuffFromItem(buffCardItemModel);

            if (this.itemAssociatedToCurrentSlots.ItemType == ItemType.Guildian)
            {
                this.slotGroupStatsController.ShowStatsForGuildian(this.itemAssociatedToCurrentSlots as GuildianItemModel);
            }

            SoundController.PlaySoundClip("Take Card From Deck");
        }


        /// <summary>
        /// Throws when no slot holds the card. Otherwise it runs the same path as an eject click;
        /// the view is null when no cached view shows that slot.
        /// </summary>
        public void ForceEjectCard(string cardID)
        {
            BuffCardSlotItemModel slotItemModel = CardCollectionConstants.GetSlotContainingCard(cardID);

            if (slotItemModel == null)
            {
                throw new Exception("Couldn't eject card with ID: " + cardID + " as its containing slot couldn't be found.");
            }

            CardSlotListElemView cardSlotListElemView = this.cardSlotsView.CardSlotListView.GetListElemViewBySlotID(slotItemModel.ID);     


            this.onCardEjected(cardSlotListElemView, slotItemModel.CardItemModel, slotItemModel);
        }
    }
}
