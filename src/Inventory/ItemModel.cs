/*
 * Defines the client item model and a raw, all-string form of some of its fields. The full
 * constructor normalises stack counts, and the token methods build localisation keys from the ID
 * and upgrade level. Clone copies definition data into a fresh model, which is how a catalog
 * definition becomes an instance that the inventory accepts.
 */
using System;
using Inventory.Buffs;
using UI;
using UnityEngine;
using Unlocks;

namespace Inventory
{
    /// <summary>
    /// Every field is kept as a string, unlike its typed counterpart on ItemModel.
    /// </summary>
    [Serializable]
    public class ItemModelRaw
    {
        public string RarityType;
        public string FirstTimeRewardIDs;
        public string ShowFirstTimeReward;
        public string IsLegacy;
        public string NonLegacyID;
    }

    public class ItemModel
    {
        public event Action<ItemModel> UpdateForced;

        /// <summary>
        /// Formatted with the ID and GetUpgradeLevel: ID "sword" at level 0 gives
        /// "itemid.sword.name.upgrade0".
        /// </summary>
        private const string NAME_TOKEN_STRING = "itemid.{0}.name.upgrade{1}";
        private const string DESCRIPTION_TOKEN_STRING = "itemid.{0}.description.upgrade{1}";
        
        public string ID;
        public string InstanceID;
        public string Name;//resolved on client only
        public string Description;//resolved on client only
        public ItemType ItemType;
        public Rarity.RarityType RarityType;
        public int StackedCount;//number of the same (ID、RarityType and Name) items in the stack
        public uint PurchaseExpirySec;
        public BuffModel BuffModel;
        public UnlockCondition UnlockCondition;
        public string[] FirstTimeRewardIDs;
        public bool ShowFirstTimeReward;
        public bool IsLegacy;
        public string NonLegacyID;
        public bool IsCatalogItem;//This is used to quickly determine if it is referenced by the catalog or not
        public int PlayfabRemainingUses;//Used for player specific item instances.

        public ItemModel()
        {
            // A default-constructed model, and so every base Clone, starts as a single item with
            // IsCatalogItem false.
            StackedCount = 1;//initial state
        }
        
        public ItemModel(string id, string name, string description, 
            ItemType itemType, Rarity.RarityType rarityType, int stackedCount
            , string[] firstTimeRewardIDs, bool showFirstTimeReward)
        {
            ID = id;
            Name = name;
            Description = description;
            ItemType = itemType;
            RarityType = rarityType;
            // Counts of 1 or less, including 0 and negatives, become 1, while 5 stays 5.
            StackedCount = stackedCount <= 1 ? 1 : stackedCount;
            FirstTimeRewardIDs = firstTimeRewardIDs;
            ShowFirstTimeReward = showFirstTimeReward;
        }

        /// <summary>
        /// Base items report level 0, so their tokens end in upgrade0 unless a subclass overrides
        /// this.
        /// </summary>
        public virtual int GetUpgradeLevel() => 0;

        public string GetNameToken() => string.Format(NAME_TOKEN_STRING, ID, GetUpgradeLevel());

        public string GetDescriptionToken() => string.Format(DESCRIPTION_TOKEN_STRING, ID, GetUpgradeLevel());

        /// <summary>
        /// Copies definition data only. InstanceID, StackedCount, PurchaseExpirySec, IsCatalogItem
        /// and PlayfabRemainingUses keep the target's values. BuffModel is cloned, but the
        /// FirstTimeRewardIDs array is shared with the source and UnlockCondition is assigned
        /// directly.
        /// </summary>
        public virtual void CopyMainDataFrom(ItemModel source)
        {
            ID = source.ID;
            Name = source.Name;
            Description = source.Description;
            ItemType = source.ItemType;
            RarityType = source.RarityType;
            BuffModel = source.BuffModel != null ? source.BuffModel.Clone() : null;
            UnlockCondition = source.UnlockCondition;
            FirstTimeRewardIDs = source.FirstTimeRewardIDs;
            ShowFirstTimeReward = source.ShowFirstTimeReward;
            IsLegacy = source.IsLegacy;
            NonLegacyID = source.NonLegacyID;
        }

        public virtual ItemModel Clone()
        {
            ItemModel newItemModel = new ItemModel();
            newItemModel.CopyMainDataFrom(this);
            return newItemModel;
        }

        public virtual void ForceUpdateDispatch()
        {
            // Raises UpdateForced on demand; the plain fields here raise no change events of their
            // own.
            UpdateForced?.Invoke(this);
        }
    }
}
