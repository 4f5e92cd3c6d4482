/*
 * Fills the card list with every buff card in the catalog, connects the filter controller to it
 * and refreshes elements when a card is upgraded. The constructor resolves the catalog and player
 * models from AppContext, builds the list and then subscribes to CardUpgradedEvent through the
 * MessageBroker; Destroy removes both the filter and upgrade subscriptions. A card the player
 * holds is shown with the inventory's model, and any other card with the catalog's. Every element
 * starts hidden until a filter pass shows it. Each filter change shows the matching cards, renames
 * the topmost one and asks for a layout refresh.
 */
using System;
using System.Collections.Generic;
using DIFramework;
using Inventory;
using Inventory.BuffCards;
using Inventory.Buffs;
using Player;
using Rarity;
using UniRx;
using UnityEngine;
using CardCollection;


namespace CardCollection.CardSelection
{
    public class CardSelectionController
    {
        /// <summary>
        /// Name given to the topmost visible card on each filter pass.
        /// </summary>
        private const string TUTORIAL_STEP_7_OBJECT_NAME = "TutorialStep7";
        
        private CatalogModel catalogModel;
        
        /// <summary>
        /// Holds the upgrade subscription that Destroy disposes.
        /// </summary>
        private IDisposable cardUpgradeDisposable = Disposable.Empty;
        private InventoryModel playerInventoryModel;
        private CardSelectionView cardSelectionView;
        private CardFiltersController cardFiltersController;

        public CardSelectionController( CardSelectionView cardSelectionView )
        {
            catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
            PlayerModel playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
            playerInventoryModel = playerModel.InventoryModel;

            this.cardSelectionView = cardSelectionView;
            
            // onFilterValuesChanged reads AllCards and falls back to its first element, so it
            // depends on the list that is built below.
            cardFiltersController = new CardFiltersController( cardSelectionView.CardFiltersView );
            cardFiltersController.FilterValuesChanged += onFilterValuesChanged;

            buildCardsListFromCatalog();
            cardUpgradeDisposable =
                MessageBroker.Default.Receive<CardUpgradedEvent>().Subscribe( onCardpUpgraded );
        }

        public void Destroy()
        {
            cardFiltersController.FilterValuesChanged -= onFilterValuesChanged;
            cardUpgradeDisposable.Dispose();
        }

        private void onCardpUpgraded( CardUpgradedEvent cardUpgradedEvent )
        {
            // The upgraded card's ID must already be in the list, or the lookup throws.
            cardSelectionView.CardListView.GetCardListElemViewByID( cardUpgradedEvent.BuffCardItemModel.ID ).UpdateUpgradeProgress();
        }

        private void buildCardsListFromCatalog()
        {
            List<ItemModel> allItems = catalogModel.GetAllItemsOfType<BuffCardItemModel>();
            Dictionary<RarityType, List<CardListElemView>> rarityToListElemViewOwnedsCards = new Dictionary<RarityType, List<CardListElemView>>();
            Dictionary<RarityType, List<CardListElemView>> rarityToListElemViewUnOwnedsCards = new Dictionary<RarityType, List<CardListElemView>>();
            // Buckets exist only for rarities strictly between None and Gold in enum order; a card
            // with any other rarity makes the bucket lookup below throw.
            foreach ( RarityType rarityType in System.Enum.GetValues( typeof(RarityType) ) )
            {
                if ( rarityType <= RarityType.None || rarityType >= RarityType.Gold )
                    continue;
                
                rarityToListElemViewOwnedsCards.Add( rarityType, new List<CardListElemView>() );
                rarityToListElemViewUnOwnedsCards.Add( rarityType, new List<CardListElemView>() );
            }
            
            for ( int itemIndex = 0; itemIndex < allItems.Count; itemIndex++ )
            {
                bool cardOwned = true;
                // A card found in the inventory counts as owned and is shown with the inventory's
                // model; otherwise the catalog model is shown as unowned.
                BuffCardItemModel buffCardItemModel = playerInventoryModel.GetItemByID( allItems[itemIndex].ID ) as BuffCardItemModel;
                if ( buffCardItemModel == null )
                {
                    cardOwned = false;
                    buffCardItemModel = allItems[itemIndex] as BuffCardItemModel;
                }

                // Moreover, this BuffCardItemModel could be one that the player does not actually own! We will still display it
                // but in the unowned part of the card list, with the corresponding slot info hidden.

                cardSelectionView.CardListView.Add( buffCardItemModel );
                CardListElemView elemView = cardSelectionView.CardListView.GetCardListElemViewByID( buffCardItemModel.ID );
                // Every element starts inactive; only a filter pass makes it visible.
                elemView.gameObject.SetActive( false );
                elemView.SetDetailsState( cardOwned );
                
                // A null slot means the card is not equipped.
                BuffCardSlotItemModel slotItemModel = CardCollectionConstants.GetSlotContainingCard( buffCardItemModel.ID );
                UpdateEquipDetails( buffCardItemModel, slotItemModel );
                
                if ( cardOwned )
                {
                    rarityToListElemViewOwnedsCards[buffCardItemModel.RarityType].Add( elemView );
                }
                else
                {
                    rarityToListElemViewUnOwnedsCards[buffCardItemModel.RarityType].Add( elemView );
                }
            }

            // Unowned groups are moved first and owned groups after, so owned cards end up above
            // unowned cards on screen.
            sortByRarityThenName( rarityToListElemViewUnOwnedsCards );
            sortByRarityThenName( rarityToListElemViewOwnedsCards );
        }

        /// <summary>
        /// Sorts each rarity group by buff target type, then effect type, then target subtype
        /// parsed as an integer, each in descending order, and then moves every element to the top
        /// of its parent in that order. Each element is pushed above the ones before it, so the
        /// group ends up shown in ascending order, and the group handled last sits above all the
        /// others.
        /// </summary>
        private void sortByRarityThenName( Dictionary<RarityType, List<CardListElemView>> rarityToCards )
        {
            foreach ( KeyValuePair<RarityType, List<CardListElemView>> keyValuePair in rarityToCards )
            {
                List<CardListElemView> cardSorted = keyValuePair.Value;

                cardSorted.Sort( ( listElem1, listElem2 ) =>
                {
                    var buffModel1 = listElem1.BuffCardItemModel.BuffModel;
                    var buffModel2 = listElem2.BuffCardItemModel.BuffModel;
                    if ( buffModel1.BuffTargetType != buffModel2.BuffTargetType )
                    {
                        return buffModel2.BuffTargetType.CompareTo( buffModel1.BuffTargetType );
                    }
                    else if ( buffModel1.BuffEffectType != buffModel2.BuffEffectType )
                    {
                        return buffModel2.BuffEffectType.CompareTo( buffModel1.BuffEffectType );
                    }
                    else
                    {
                        // RawVal must parse as an integer or the sort fails. Subtypes "2" and "10"
                        // compare as numbers, so "10" sorts first here and "2" ends up shown above
                        // it.
                        return int.Parse( buffModel2.BuffTargetSubType.RawVal ).CompareTo( int.Parse( buffModel1.BuffTargetSubType.RawVal ) );
                    }
                } );

                // Move all views to top of panel based on new order
                for ( int index = 0; index < cardSorted.Count; index++ )
                {
                    // For a sorted list [C, B, A], the result from the top is A, B, C.
                    cardSorted[index].transform.SetAsFirstSibling();
                }
            }
        }

        /// <summary>
        /// The card must already be in the list, since the lookup throws otherwise; a null slot
        /// shows the card as unequipped.
        /// </summary>
        public void UpdateEquipDetails( BuffCardItemModel buffCardItemModel, BuffCardSlotItemModel slotItemModel )
        {
            CardListElemView cardListElemView = cardSelectionView.CardListView.GetCardListElemViewByID( buffCardItemModel.ID );
            
            if ( slotItemModel == null )
            {
                cardListElemView.SetCardEquipped( equipped: false );
            }
            else
            {
                cardListElemView.SetCardEquipped( equipped: true, details: CardCollectionConstants.BuildEquipDetailsFromSlot( slotItemModel ) );
            }
        }

        /// <summary>
        /// Any list update that follows arrives through FilterValuesChanged.
        /// </summary>
        public void SetCategory( CardCategoryType cardCategoryType, string subType )
        {
            cardFiltersController.ChangeFiltersSet( cardCategoryType, subType );
        }

        /// <summary>
        /// Each card is checked in order and hidden at the first check it fails. The checks are:
        /// exact target subtype when one is set, target type present in BuffTargetTypes (an empty
        /// array hides every card), progress exactly 1f when only upgradeable cards are wanted,
        /// effect type unless it is Default, rarity unless it is None, and a case-insensitive
        /// substring of the search text in the name or description.
        /// </summary>
        private void onFilterValuesChanged( CardFiltersSet cardFiltersSet )
        {
            Debug.Log( "FILTERS CHANGED, UPDATE LIST" );
            // Tracks the smallest sibling index among shown cards, which is the card shown at the
            // top.
            int lowestIndex = int.MaxValue;
            GameObject childToFocusOn = null;
            List<CardListElemView> allCategorizedCards = cardSelectionView.CardListView.AllCards;
            bool isSubTarget = !string.IsNullOrEmpty( cardFiltersSet.TargetSubType );
            // Null when there is no search text; the IsNullOrEmpty check below then skips the
            // search filter.
            string search = cardFiltersSet.SearchString?.ToLower();
            for ( int index = 0; index < allCategorizedCards.Count; index++ )
            {
                if ( isSubTarget
                     && allCategorizedCards[index].BuffCardItemModel.BuffModel.BuffTargetSubType.RawVal != cardFiltersSet.TargetSubType
                   )
                {
                    allCategorizedCards[index].gameObject.SetActive( false );
                    continue;
                }

                bool buffTargetTypeMatch = false;
                for ( int targetTypeIndex = 0; targetTypeIndex < cardFiltersSet.BuffTargetTypes.Length; targetTypeIndex++ )
                {
                    if ( cardFiltersSet.BuffTargetTypes[targetTypeIndex] == allCategorizedCards[index].BuffCardItemModel.BuffModel.BuffTargetType )
                    {
                        buffTargetTypeMatch = true;
                        break;
                    }
                }

                if ( !buffTargetTypeMatch )
                {
                    allCategorizedCards[index].gameObject.SetActive( false );
                    continue;
                }

                if ( cardFiltersSet.UpgradeableCardsOnly )
                {
                    if ( allCategorizedCards[index].BuffCardItemModel.GetLevelProgressData().NormalizedProgress != 1f )
                    {
                        allCategorizedCards[index].gameObject.SetActive( false );
                        continue;
                    }
                }

                if ( cardFiltersSet.SelectedBuffEffectType != BuffEffectType.Default
                     && allCategorizedCards[index].BuffCardItemModel.BuffModel.BuffEffectType != cardFiltersSet.SelectedBuffEffectType
                   )
                {
                    allCategorizedCards[index].gameObject.SetActive( false );
                    continue;
                }
                
                if ( cardFiltersSet.SelectedRarityType != RarityType.None
                     && allCategorizedCards[index].BuffCardItemModel.RarityType != cardFiltersSet.SelectedRarityType
                   )
                {
                    allCategorizedCards[index].gameObject.SetActive( false );
                    continue;
                }

                if ( !string.IsNullOrEmpty( search ) )
                {
                    if ( !allCategorizedCards[index].BuffCardItemModel.Name.ToLower().Contains( search )
                        && !allCategorizedCards[index].BuffCardItemModel.Description.ToLower().Contains( search ) )
                    {
                        allCategorizedCards[index].gameObject.SetActive( false );
                        continue;
                    }
                }

                allCategorizedCards[index].gameObject.SetActive( true );
                int childSiblingIndex = allCategorizedCards[index].gameObject.transform.GetSiblingIndex();
                if ( childSiblingIndex < lowestIndex )
                {
                    lowestIndex = childSiblingIndex;
                    childToFocusOn = allCategorizedCards[index].gameObject;
                }
            }

            // When no card is shown, falls back to the first card in AllCards, so the list must
            // hold at least one element.
            if ( childToFocusOn == null )
            {
                childToFocusOn = allCategorizedCards[0].gameObject;
            }

            childToFocusOn.name = TUTORIAL_STEP_7_OBJECT_NAME;

            // Showing and hiding cards changes the layout, so the list is rebuilt and visibility
            // recomputed a frame later.
            cardSelectionView.CardListView.RefreshLayout();
        }
    }
}
