/*
 * Holds the player's items and currency balances and raises an event when one of them changes. The
 * gold, gems and total star point setters ignore an assignment equal to the current value, so
 * their listeners hear only real changes. Item add overrides refuse catalog-owned models, and
 * stack adds announce the stored item through ItemAdded. Removals announce the model and a count
 * through ItemRemoved.
 */
using System;
using Net.Services.Inventory;
using UnityEngine;

namespace Inventory
{
    public class InventoryModel : ItemCollection
    {
        public event Action<ItemModel> ItemAdded;
        public event Action<ItemModel, int> ItemRemoved;
        public event Action<double> GoldCurrencyAmountUpdated;
        public event Action<int> GemsCurrencyAmountUpdated;
        public event Action<int> TotalStarPointsCurrencyUpdated;
        public event Action<int> StarPointsCurrencySpentUpdated;
        public int StarPointsPurchaseLevelAmount;

        private double goldCurrencyAmount = 0d;
        public double GoldCurrencyAmount
        {
            get => goldCurrencyAmount;
            set
            {
                if (value == goldCurrencyAmount)
                    return;
                
                // A negative amount is not stored: it is logged with a stack trace, clamped to
                // zero, and listeners then receive 0.
                if (value >= 0d)
                {
                    goldCurrencyAmount = value;
                }
                else
                {
                    Debug.LogWarning($"Attempted to set GoldCurrencyAmount to -ve value:\n" + Environment.StackTrace);
                    goldCurrencyAmount = 0;
                }
                
                GoldCurrencyAmountUpdated?.Invoke(goldCurrencyAmount);
            }
        }
        
        private int gemsCurrencyAmount = 0;
        public int GemsCurrencyAmount
        {
            get => gemsCurrencyAmount;
            set
            {
                if (value == gemsCurrencyAmount)
                    return;
                
                gemsCurrencyAmount = value;
                GemsCurrencyAmountUpdated?.Invoke(gemsCurrencyAmount);
            }
        }
        
        private int totalStarPointsCurrency = 0;
        public int TotalStarPointsCurrency
        {
            get => totalStarPointsCurrency;
            set
            {
                if (value == totalStarPointsCurrency)
                    return;
                
                totalStarPointsCurrency = value;
                TotalStarPointsCurrencyUpdated?.Invoke(totalStarPointsCurrency);
            }
        }
        
        private int starPointsCurrencySpent = 0;
        public int StarPointsCurrencySpent
        {
            get => starPointsCurrencySpent;
            set
            {
                // Negative values throw before anything is stored. There is no equality check, so
                // assigning the current value still raises StarPointsCurrencySpentUpdated.
                if (value < 0)
                {
                    throw new Exception($"Can't set StarPointsCurrencySpent < 0.");
                }
                
                starPointsCurrencySpent = value;
                StarPointsCurrencySpentUpdated?.Invoke(starPointsCurrencySpent);
            }
        }

        public int StarPointsCurrencyRemaining
        {
            // Derived on each read, not stored and not clamped: a total of 50 with 20 spent gives
            // 30, and spending beyond the total yields a negative number.
            get => totalStarPointsCurrency - starPointsCurrencySpent;
        }
        
        public void AddSingleItem(ItemModel itemModel)
        {
            // Catalog models are shared definitions, so callers must pass a Clone, whose
            // IsCatalogItem is false. Stacks other than exactly 1 are rejected as well.
            if(itemModel.IsCatalogItem)
                throw new Exception("Can't add ItemModels referenced by catalog.  Please clone item or manually make a copy.");
            if(itemModel.StackedCount != 1)
                throw new Exception("Single items stack count must be one.");
            
            // Calls the base add directly because the catalog check above has already run. It then
            // looks the item up by ID, so ItemAdded receives the instance held in the collection
            // rather than the argument itself.
            base.AddItemWithStackCount(itemModel);
            ItemModel item = GetItemByID(itemModel.ID);
            ItemAdded?.Invoke(item);
        }
        
        public override void AddItemFromRawData(ItemModel itemModel, RawGrantedItem rawGrantedItem)
        {
            if(itemModel.IsCatalogItem)
                throw new Exception("Can't add ItemModels referenced by catalog.  Please clone item or manually make a copy.");
            
            // The only thing this override adds is the catalog guard; it raises no ItemAdded
            // itself.
            base.AddItemFromRawData(itemModel, rawGrantedItem);
        }
        
        public override void AddItemWithStackCount(ItemModel itemModel)
        {
            if(itemModel.IsCatalogItem)
                throw new Exception("Can't add ItemModels referenced by catalog.  Please clone item or manually make a copy.");
            
            base.AddItemWithStackCount(itemModel);
            ItemModel item = GetItemByID(itemModel.ID);
            ItemAdded?.Invoke(item);
        }
        
        public override void RemoveItem(ItemModel itemModel, bool removeAllFromStack = false)
        {
            base.RemoveItem(itemModel, removeAllFromStack);
            // The reported count is the literal 1, whatever removeAllFromStack is.
            ItemRemoved?.Invoke(itemModel, 1);
        }

        public override void RemoveItemsByCount(ItemModel itemModel, int count)
        {
            base.RemoveItemsByCount(itemModel, count);
            // Caps the reported count at the stack size, read after the base removal. Count 5 with
            // StackedCount 3 reports 3, and count 2 reports 2.
            int amt = count <= itemModel.StackedCount ? count : itemModel.StackedCount;
            ItemRemoved?.Invoke(itemModel, amt);
        }
    }
}
