using System;
using System.Collections.Generic;
using System.Linq;
using Net.Services.Inventory;

namespace Inventory
{
	/// <summary>
	/// Items keyed by ID: adding an ID that is already held adds to that item's StackedCount
	/// instead of storing a second model. AllItems and the per-type lists from GetAllItemsOfType
	/// are the collection's own lists, so they change as items are added and removed.
	/// </summary>
	public class ItemCollection
	{
		private readonly List<ItemModel> allItems = new List<ItemModel>();
		private readonly Dictionary<string, ItemModel> idToItem = new Dictionary<string, ItemModel>();
		private readonly Dictionary<Type, List<ItemModel>> typeToItems = new Dictionary<Type, List<ItemModel>>();

		public ItemCollection()
		{
		}

		public List<ItemModel> AllItems
		{
			get { return allItems; }
		}

		/// <summary>
		/// Returns null when no item with this ID is held.
		/// </summary>
		public ItemModel GetItemByID(string itemID)
		{
			ItemModel itemModel;
			if (itemID != null && idToItem.TryGetValue(itemID, out itemModel))
			{
				return itemModel;
			}
			return null;
		}

		/// <summary>
		/// Returns null when no item of type T was ever added. Once one was, the list stays, so
		/// it can be empty after its items are removed.
		/// </summary>
		public List<ItemModel> GetAllItemsOfType<T>() where T : ItemModel
		{
			List<ItemModel> items;
			typeToItems.TryGetValue(typeof(T), out items);
			return items;
		}

		/// <summary>
		/// A new list, never null, ordered by rarity from lowest to highest; items of the same
		/// rarity keep the order they were added in.
		/// </summary>
		public List<ItemModel> GetAllItemsOfTypeSortByRarity<T>() where T : ItemModel
		{
			List<ItemModel> items = GetAllItemsOfType<T>();
			if (items == null)
			{
				return new List<ItemModel>();
			}
			return items.OrderBy(item => (int)item.RarityType).ToList();
		}

		/// <summary>
		/// Stores the model, or, when its ID is already held, adds its StackedCount to the held
		/// item and drops the model.
		/// </summary>
		public virtual void AddItemWithStackCount(ItemModel itemModel)
		{
			ItemModel heldItem = GetItemByID(itemModel.ID);
			if (heldItem != null)
			{
				heldItem.StackedCount += itemModel.StackedCount;
				return;
			}

			allItems.Add(itemModel);
			idToItem.Add(itemModel.ID, itemModel);

			List<ItemModel> items;
			if (!typeToItems.TryGetValue(itemModel.GetType(), out items))
			{
				items = new List<ItemModel>();
				typeToItems.Add(itemModel.GetType(), items);
			}
			items.Add(itemModel);
		}

		/// <summary>
		/// Adds a granted item. The grant's UsesIncrementedBy is the number of items it adds (at
		/// least one), and its InstanceID, when it has one, goes onto the model.
		/// </summary>
		public virtual void AddItemFromRawData(ItemModel itemModel, RawGrantedItem rawGrantedItem)
		{
			if (!string.IsNullOrEmpty(rawGrantedItem.InstanceID))
			{
				itemModel.InstanceID = rawGrantedItem.InstanceID;
			}
			itemModel.StackedCount = Math.Max(1, rawGrantedItem.UsesIncrementedBy);
			AddItemWithStackCount(itemModel);
		}

		/// <summary>
		/// Removes one item from the held stack with the model's ID, or the whole stack when
		/// removeAllFromStack is set. A stack that drops to zero leaves the collection with a
		/// StackedCount of 0; a whole stack leaves with its count as it was. Unknown IDs are
		/// ignored.
		/// </summary>
		public virtual void RemoveItem(ItemModel itemModel, bool removeAllFromStack = false)
		{
			ItemModel heldItem = GetItemByID(itemModel.ID);
			if (heldItem == null)
			{
				return;
			}

			if (removeAllFromStack)
			{
				removeFromCollection(heldItem);
				return;
			}

			takeFromStack(heldItem, 1);
		}

		/// <summary>
		/// Takes count items off the held stack and removes the stack once it reaches zero. A
		/// count above the stack size removes the whole stack and leaves its count unchanged.
		/// </summary>
		public virtual void RemoveItemsByCount(ItemModel itemModel, int count)
		{
			ItemModel heldItem = GetItemByID(itemModel.ID);
			if (heldItem == null)
			{
				return;
			}

			takeFromStack(heldItem, count);
		}

		/// <summary>
		/// Number of items a grant adds to the collection. The server's UsesIncrementedBy is
		/// only right when the player already holds the item; for an item not held yet the
		/// grant's RemainingUses is the count.
		/// </summary>
		public static int GetUsesIncremented_PlayfabBug(ItemCollection collection, string itemID, int usesIncrementedBy, int remainingUses)
		{
			return collection.GetItemByID(itemID) == null ? remainingUses : usesIncrementedBy;
		}

		private void takeFromStack(ItemModel heldItem, int count)
		{
			if (count > heldItem.StackedCount)
			{
				removeFromCollection(heldItem);
				return;
			}

			heldItem.StackedCount -= count;
			if (heldItem.StackedCount <= 0)
			{
				removeFromCollection(heldItem);
			}
		}

		private void removeFromCollection(ItemModel heldItem)
		{
			allItems.Remove(heldItem);
			idToItem.Remove(heldItem.ID);
			typeToItems[heldItem.GetType()].Remove(heldItem);
		}
	}
}
