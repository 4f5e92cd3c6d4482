/*
 * Models one buff card slot: which buff target types and optional subtypes it accepts, which zones
 * it targets and which card sits in it. The constructor parses the accepted types and subtypes
 * from custom-data JSON and starts the slot empty with the "-1" card ID. Assigning CardItemModel
 * refuses locked slots and ignores cards of the wrong type or subtype. On success it records the
 * card ID and hands the slot's zone IDs to the card's buff. ParseActiveCard restores only the
 * stored card ID, leaving the card object to be attached later.
 */
using Inventory.Buffs;
using Rarity;
using System;
using System.Collections.Generic;
using Unlocks;
using UnityEngine;

namespace Inventory.BuffCards
{
    /// <summary>
    /// JSON shape of the custom data; target types are a comma-separated list of enum numbers, and
    /// subtypes a comma-separated list of raw values.
    /// </summary>
    public class BuffCardSlotItemModelRaw
    {
        public string BuffTargetTypes;
        public string BuffTargetSubTypes;
    }

    public class BuffCardSlotItemModel : ItemModel
    {
		public const string ACTIVE_CARD_ID_KEY = "ActiveCardID";
		/// <summary>
		/// Marker ID for an empty slot; InitEquippedCardsAndBuffs compares against the same value
		/// as a literal.
		/// </summary>
		public const string EMPTY_CARD_ID = "-1";

        public BuffTargetType[] BuffTargetTypes;
        public ConditionSubType[] BuffTargetSubTypes;
        public string ActiveCardID;
        /// <summary>
        /// Set from the owning slot group by SetupBuffCardSlotGroupsCMD and passed on to any card
        /// assigned afterwards.
        /// </summary>
        public string[] TargetZoneIDs;

        private BuffCardItemModel cardItemModel;

        public BuffCardSlotItemModel() { }

        public BuffCardSlotItemModel(string id, string name, string description, RarityType rarityType, int stackedCount, string[] firstTimeRewardIDs, bool showFirstTimeReward, string customData = null) : base(id, name, description, ItemType.CardSlot, rarityType, stackedCount, firstTimeRewardIDs, showFirstTimeReward)
        {
            ActiveCardID = EMPTY_CARD_ID;

            if (customData != null)
            {
                UnlockCondition = Unlocks.UnlockCondition.FromRaw(customData);
                BuffCardSlotItemModelRaw raw = JsonUtility.FromJson<BuffCardSlotItemModelRaw>(customData);

                // Each entry is parsed as an integer and cast to BuffTargetType.
                string[] buffTargetTypes = raw.BuffTargetTypes.Trim().Split(BuffCardSlotGroupItemModel.ARRAY_SEPARATOR);

                BuffTargetTypes = new BuffTargetType[buffTargetTypes.Length];
                for (int i = 0; i < buffTargetTypes.Length; i++)
                {
                    BuffTargetTypes[i] = (BuffTargetType)int.Parse(buffTargetTypes[i]);
                }

                // Without a subtype list, BuffTargetSubTypes stays null, which
                // AcceptsBuffTargetSubType treats as accepting any subtype.
                if (!string.IsNullOrEmpty(raw.BuffTargetSubTypes))
                {
                    string[] buffTargetSubTypes = raw.BuffTargetSubTypes.Trim().Split(BuffCardSlotGroupItemModel.ARRAY_SEPARATOR);

                    BuffTargetSubTypes = new ConditionSubType[buffTargetSubTypes.Length];
                    for (int i = 0; i < buffTargetSubTypes.Length; i++)
                    {
                        BuffTargetSubTypes[i] = new ConditionSubType(buffTargetSubTypes[i]);
                    }
                }
            }
        }

        public BuffCardItemModel CardItemModel
        {
            get
            {
                return cardItemModel;
            }
            // Order matters: the lock check throws before any matching, and a mismatch only logs
            // and returns, leaving the previous card and ActiveCardID in place. Only an accepted
            // card updates ActiveCardID and receives TargetZoneIDs, so zone IDs must be set before
            // the card is assigned for its buff to see them. Assigning null always empties the
            // slot.
            set
            {
                if (value != null)
                {
                    if (UnlockCondition != null && !UnlockCondition.IsUnlocked)
                    {
                        throw new Exception("Can't add card to locked slot.");
                    }
                    if (!AcceptsBuffTargetType(value.BuffModel.BuffTargetType) || !AcceptsBuffTargetSubType(value.BuffModel.BuffTargetSubType))
                    {
                        // Builds a comma-separated list of the accepted types for the warning
                        // text.
                        string validBuffTargetTypes = string.Empty;
                        for (int i = 0; i < BuffTargetTypes.Length; i++)
                        {
                            if (i > 0)
                            {
                                validBuffTargetTypes += ", ";
                            }
                            validBuffTargetTypes += BuffTargetTypes[i];
                        }

                        if (!AcceptsBuffTargetType(value.BuffModel.BuffTargetType))
                        {
                            Debug.LogWarning("Can't add Card of BuffTargetType " + value.BuffModel.BuffTargetType.ToString() + " to this slot.  Expected: " + validBuffTargetTypes + ". Ignoring.");
                        }
                        else
                        {
                            Debug.LogWarning("Can't add Card of BuffTargetSubType " + (value.BuffModel.BuffTargetSubType != null ? value.BuffModel.BuffTargetSubType.RawVal : "null") + " to this slot.");
                        }

                        return;
                    }
                    ActiveCardID = value.ID;
                    value.BuffModel.TargetZoneIDs = TargetZoneIDs;
                }
                else
                {
                    ActiveCardID = EMPTY_CARD_ID;
                }
                cardItemModel = value;
            }
        }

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
        /// A slot with no subtype list accepts everything, even a null subtype. A slot with a list
        /// rejects null and otherwise compares raw values as strings.
        /// </summary>
        public bool AcceptsBuffTargetSubType(ConditionSubType conditionSubType)
        {
            if (BuffTargetSubTypes == null)
            {
                return true;
            }

            if (conditionSubType == null)
            {
                return false;
            }

            for (int i = 0; i < BuffTargetSubTypes.Length; i++)
            {
                if (BuffTargetSubTypes[i].RawVal == conditionSubType.RawVal)
                {
                    return true;
                }
            }

            return false;
        }

		/// <summary>
		/// Missing data or a missing key leaves the slot empty; only the ID is restored, not the
		/// CardItemModel object.
		/// </summary>
		public void ParseActiveCard(Dictionary<string, string> customData)
		{
			if (customData == null || !customData.ContainsKey(ACTIVE_CARD_ID_KEY))
			{
				ActiveCardID = EMPTY_CARD_ID;
				return;
			}

			ActiveCardID = customData[ACTIVE_CARD_ID_KEY];
		}

        /// <summary>
        /// Copies only the accepted types, subtypes and zones, sharing the arrays by reference;
        /// ActiveCardID and the attached card are not copied.
        /// </summary>
        public override void CopyMainDataFrom(ItemModel source)
        {
          

            if(!(source is BuffCardSlotItemModel))
            {
                throw new Exception("Must be CardSlotItemModel");
            }

            base.CopyMainDataFrom(source);

            BuffTargetTypes = (source as BuffCardSlotItemModel).BuffTargetTypes;
            BuffTargetSubTypes = (source as BuffCardSlotItemModel).BuffTargetSubTypes;
            TargetZoneIDs = (source as BuffCardSlotItemModel).TargetZoneIDs;
        }

        public override ItemModel Clone()
        {
            BuffCardSlotItemModel itemModel = new BuffCardSlotItemModel();

            itemModel.CopyMainDataFrom(this);

            return itemModel;
        }
    }
}
