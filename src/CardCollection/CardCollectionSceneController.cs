/*
 * Owns the card collection scene and wires its four sub-controllers together: category selection,
 * card selection list, card slots and card details. When a subcategory is chosen, the matching
 * slots are shown and the card list is filtered. Clicking equip puts the card in the first free
 * slot, or shows a slots-full message when none is free. Ejecting a card from the details panel
 * goes to the slots controller, and an ejection reported by the slots controller clears the card's
 * equip details in the list. Destroy must be called to detach the view listeners and tear down the
 * sub-controllers.
 */
using UnityEngine;
using System.Collections.Generic;
using DIFramework;
using Inventory;
using CardCollection.CategorySelection;
using Player;
using Inventory.Buffs;
using Inventory.BuffCards;
using Inventory.Guildians;
using Inventory.ZoneKeys;
using CardCollection.CardSelection;
using CardCollection.CardSlots;
using CardCollection.CardDetails;
using CardCollection.Commands;
using Tutorial;

namespace CardCollection
{
    public class CardCollectionSceneController 
    {
        /// <summary>
        /// Cameras held by callers of this controller. Nothing in this class reads or fills the
        /// list.
        /// </summary>
        public List<Camera> DisabledCameras;

        private CardCollectionSceneView cardCollectionSceneView;
        private InventoryModel playerInventoryModel;
        private CategorySelectionController categorySelectionController;
        private CardSelectionController cardSelectionController;
        private CardSlotsController cardSlotsController;
        public CardDetailsController cardDetailsController;

        public CardCollectionSceneController(CardCollectionSceneView cardCollectionSceneView)
        {
            this.cardCollectionSceneView = cardCollectionSceneView;
            // Cached once here and read later to resolve the item behind each selected
            // subcategory.
            playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
            this.cardCollectionSceneView = cardCollectionSceneView;
            this.cardCollectionSceneView.CloseCardCollectionButton.onClick.AddListener(CloseCardCollection);
 
            //Setup category controller
            categorySelectionController = new CategorySelectionController(cardCollectionSceneView.CategorySelectionView);
            // The category controller reports only an item ID, and onSubCategoryItemIDSelected
            // turns it into a category and a set of slots.
            categorySelectionController.SubCategoryItemIDSelected += onSubCategoryItemIDSelected;

            //Setup card selection controller
            cardSelectionController = new CardSelectionController(cardCollectionSceneView.CardSelectionView);

            //Card slot controller
            cardSlotsController = new CardSlotsController(cardCollectionSceneView.CardSlotsView);
            cardSlotsController.CardEjectedFromSlot += onCardEjectedFromSlotsController;

            //Details controller
            cardDetailsController = new CardDetailsController(cardCollectionSceneView.CardDetailsView);
            cardDetailsController.CardEjected += onCardEjectedFromDetailsController;

            //Setup interactions between card list and slot
            cardCollectionSceneView.CardSlotsView.CardSlotListView.CardDetailsClicked += onCardDetailsClicked;
            // The slot list and the card list share one details handler, so a card opened from
            // either place gets the same details view.
            cardCollectionSceneView.CardSelectionView.CardListView.CardDetailsClicked += onCardDetailsClicked;
            cardCollectionSceneView.CardSelectionView.CardListView.EquipCardClicked += onEquipCardClicked;
        }

        /// <summary>
        /// Relays the details panel's eject button to the slots controller, which owns the slot
        /// state, by card ID.
        /// </summary>
        private void onCardEjectedFromDetailsController(BuffCardItemModel buffCardItemModel)
        {
            cardSlotsController.ForceEjectCard(buffCardItemModel.ID);
        }

        /// <summary>
        /// Called when a card is ejected by the card slots controller.
        /// </summary>
        /// <param name="buffCardItemModel">BuffCardItemModel.</param>
        private void onCardEjectedFromSlotsController(BuffCardItemModel buffCardItemModel)
        {
            cardSelectionController.UpdateEquipDetails(buffCardItemModel, null);
        }

        private void onEquipCardClicked(BuffCardItemModel buffCardItemModel, Transform viewSpawnOrigin)
        {
            // A null result means no free slot accepted the card.
            BuffCardSlotItemModel slotItemModel = cardSlotsController.EquipCardToFirstFreeSlot(buffCardItemModel, viewSpawnOrigin);
            if (slotItemModel != null)
            {
                cardSelectionController.UpdateEquipDetails(buffCardItemModel, slotItemModel);
            } else
            {
                cardCollectionSceneView.CardSlotsView.ShowSlotFullMessage();
            }
        }

        private void onCardDetailsClicked(BuffCardItemModel buffCardItemModel)
        {
            // The slot and the ownership flag are looked up fresh on every click, so the details
            // view shows the current equip state. The details controller throws if a slot is found
            // for a card the player does not own.
            BuffCardSlotItemModel slotItemModel = CardCollectionConstants.GetSlotContainingCard(buffCardItemModel.ID);
            bool ownsCard = CardCollectionConstants.DoesPlayerOwnCard(buffCardItemModel.ID);
            cardDetailsController.SetupAndShowDetailsView(buffCardItemModel, slotItemModel, ownsCard);
        }

        /// <summary>
        /// Removes the listeners this controller added to the shared views, then destroys each
        /// sub-controller in turn.
        /// </summary>
        public void Destroy()
        {
            cardCollectionSceneView.CloseCardCollectionButton.onClick.RemoveAllListeners();
            cardCollectionSceneView.CardSlotsView.CardSlotListView.CardDetailsClicked -= onCardDetailsClicked;
            cardCollectionSceneView.CardSelectionView.CardListView.CardDetailsClicked -= onCardDetailsClicked;
            cardCollectionSceneView.CardSelectionView.CardListView.EquipCardClicked -= onEquipCardClicked;
            categorySelectionController.Destroy();
            cardSelectionController.Destroy();
            cardSlotsController.Destroy();
            cardDetailsController.Destroy();
        }

        public void ShowView()
        {
            // Choosing the default category starts the same selection chain that a user click
            // would start.
            categorySelectionController.SetDefaultCategory();
        }

        private void CloseCardCollection()
        {
            CloseCardCollectionSceneCMD cmd = new CloseCardCollectionSceneCMD();
            cmd.Execute();
        }

        /// <summary>
        /// A Guildian item picks the Guildians category, and any other item type is treated as a
        /// zone key and picks Quests. For guildians the filter keyword is the guildian type's
        /// integer value as text, for example "3". Quests pass a null keyword.
        /// </summary>
        private void onSubCategoryItemIDSelected(string itemID)
        {
            ItemModel itemModel = playerInventoryModel.GetItemByID(itemID);
            CardCategoryType categoryType = (itemModel.ItemType == ItemType.Guildian ? CardCategoryType.Guildians : CardCategoryType.Quests);

            string categoryKeyword = null;
            if (categoryType == CardCategoryType.Guildians)
            {
                categoryKeyword = ((int)(itemModel as GuildianItemModel).GuildianType).ToString();
                cardSlotsController.ShowSlotsForGuildian(itemModel as GuildianItemModel);
            } else
            {
                cardSlotsController.ShowSlotsForZone(itemModel as ZoneKeyItemModel);
            }

            cardSelectionController.SetCategory(categoryType, categoryKeyword);
        }
    }
}
