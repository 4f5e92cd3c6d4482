/*
 * Describes a group of buff card slots and the zones those slots act on. The constructor reads
 * slot IDs and optional zone indices from custom-data JSON, turning each index into a zone ID.
 * BuffTargetTypes is not parsed here; it stays unset until SetupBuffCardSlotGroupsCMD fills it
 * with the union of the slots' types. The query methods then answer whether the group accepts a
 * target type or covers a zone.
 */
using Inventory.Buffs;
using Rarity;
using System;
using UnityEngine;

namespace Inventory.BuffCards
{
    /// <summary>
    /// JSON shape of the custom data; each field is a comma-separated list held in one string.
    /// </summary>
    public class BuffCardSlotGroupItemModelRaw
    {
        public string CardSlotIDs;
        public string TargetZoneIndices;
    }

    public class BuffCardSlotGroupItemModel : ItemModel
    {
		public const char ARRAY_SEPARATOR = ',';

        public string[] CardSlotIDs;
        public string[] TargetZoneIDs;
        public BuffTargetType[] BuffTargetTypes;

        public BuffCardSlotGroupItemModel() { }

        public BuffCardSlotGroupItemModel(string id, string name, string description, RarityType rarityType, int stackedCount, string[] firstTimeRewardIDs, bool showFirstTimeReward, string customData = null) : base(id, name, description, ItemType.CardSlotGroup, rarityType, stackedCount, firstTimeRewardIDs, showFirstTimeReward)
        {
            if (customData != null)
            {
                UnlockCondition = Unlocks.UnlockCondition.FromRaw(customData);
                BuffCardSlotGroupItemModelRaw raw = JsonUtility.FromJson<BuffCardSlotGroupItemModelRaw>(customData);

                // Only the whole string is trimmed, not each entry, so entries with spaces around
                // the commas keep them and will not match slot IDs.
                CardSlotIDs = raw.CardSlotIDs.Trim().Split(ARRAY_SEPARATOR);

                if (!string.IsNullOrEmpty(raw.TargetZoneIndices))
                {
                    string[] zoneIndices = raw.TargetZoneIndices.Trim().Split(ARRAY_SEPARATOR);
                    TargetZoneIDs = new string[zoneIndices.Length];
                    for (int i = 0; i < zoneIndices.Length; i++)
                    {
                        // int.Parse normalizes each index, e.g. " 03" becomes "zone3"; a
                        // non-numeric entry throws.
                        TargetZoneIDs[i] = "zone" + int.Parse(zoneIndices[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as one of the given types is accepted; an empty array gives false.
        /// </summary>
        public bool AcceptsAnyOfBuffTargetType(BuffTargetType[] buffTargetTypes)
        {
            for (int i = 0; i < buffTargetTypes.Length; i++)
            {
                if (AcceptsBuffTargetType(buffTargetTypes[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads BuffTargetTypes, so the setup command must have run for this group first.
        /// </summary>
        public bool AcceptsBuffTargetType(BuffTargetType buffTargetType)
        {
            for (int i = 0; i < BuffTargetTypes.Length; i++)
            {
                if (BuffTargetTypes[i] == buffTargetType)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A group without target zones matches no zone.
        /// </summary>
        public bool TargetsZoneID(string zoneID)
        {
            if(TargetZoneIDs == null)
            {
                return false;
            }

            for (int i = 0; i < TargetZoneIDs.Length; i++)
            {
                if(TargetZoneIDs[i] == zoneID)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// The arrays are assigned by reference, so the source and the copy share the same array
        /// instances.
        /// </summary>
        public override void CopyMainDataFrom(ItemModel source)
        {
            if(!(source is BuffCardSlotGroupItemModel))
            {
                throw new Exception("Must be CardSlotGroupItemModel");
            }

            base.CopyMainDataFrom(source);

            TargetZoneIDs = (source as BuffCardSlotGroupItemModel).TargetZoneIDs;
            BuffTargetTypes = (source as BuffCardSlotGroupItemModel).BuffTargetTypes;
            CardSlotIDs = (source as BuffCardSlotGroupItemModel).CardSlotIDs;
        }

        public override ItemModel Clone()
        {
            BuffCardSlotGroupItemModel itemModel = new BuffCardSlotGroupItemModel();

            itemModel.CopyMainDataFrom(this);

            return itemModel;
        }
    }
}
