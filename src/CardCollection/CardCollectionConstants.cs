/*
 * Computes card upgrade gold costs and answers inventory lookups for the card collection screens.
 * The cost is read from a per-rarity table indexed by the card's zero-based level, and it doubles
 * for each level past the end of the table. The lookup helpers get the player model from the DI
 * container on each call and scan its inventory lists linearly. CardDetailsController uses the
 * cost helper to price upgrades, and CardCollectionSceneController uses the slot and ownership
 * helpers before it opens the details view.
 */
using System;
using System.Collections.Generic;
using Currency;
using Inventory;
using Inventory.BuffCards;
using Inventory.Buffs;
using Inventory.Guildians;
using Inventory.ZoneKeys;
using Rarity;

namespace CardCollection
{
	public static class CardCollectionConstants
    {
        /// <summary>
        /// Highest level index read from the tables below is this value minus one, so each table's
        /// final entry is never read by GetGoldForRarityAndLevel.
        /// </summary>
        private static int BASE_COST_LENGTH = 12;

        /// <summary>
        /// Common costs by zero-based level, for example level 0 costs 1.0E4 and level 5 costs
        /// 8.0E4. Each higher rarity uses the same pattern, scaled up by a factor of 100.
        /// </summary>
        private static readonly double[] BASE_COMMON_UPGRADE_COST = new double[]
        {
            1.0E4, 1.4E4, 2.0E4, 3.0E4, 5.0E4, 8.0E4, 1.3E5, 2.1E5, 3.4E5, 5.5E5, 8.9E5, 1.44E6, 2.88E6
        };

        private static readonly double[] BASE_UNCOMMON_UPGRADE_COST = new double[]
        {
            1.0E6, 1.4E6, 2.0E6, 3.0E6, 5.0E6, 8.0E6, 1.3E7, 2.1E7, 3.4E7, 5.5E7, 8.9E7, 1.44E8, 2.88E8
        };

        private static readonly double[] BASE_RARE_UPGRADE_COST = new double[]
    {
            1.0E8, 1.4E8, 2.0E8, 3.0E8, 5.0E8, 8.0E8, 1.3E9, 2.1E9, 3.4E9, 5.5E9, 8.9E9, 1.44E10, 2.88E10
    };

        private static readonly double[] BASE_EPIC_UPGRADE_COST = new double[]
        {
            1.0E10, 1.4E10, 2.0E10, 3.0E10, 5.0E10, 8.0E10, 1.3E11, 2.1E11, 3.4E11, 5.5E11, 8.9E11, 1.44E12, 2.88E12
        };

        /// <summary>
        /// Target types that mark a slot or buff as aimed at quests or nodes rather than guildians.
        /// </summary>
        public static readonly Inventory.Buffs.BuffTargetType[] QUEST_BUFF_TARGET_TYPES = new Inventory.Buffs.BuffTargetType[]
        {
            Inventory.Buffs.BuffTargetType.QuestType,
            Inventory.Buffs.BuffTargetType.Node
        };

        public static readonly Inventory.Buffs.BuffTargetType[] GUILDIAN_BUFF_TARGET_TYPES = new Inventory.Buffs.BuffTargetType[]
        {
            Inventory.Buffs.BuffTargetType.GuildianType
        };
        
        /// <summary>
        /// Builds the equipped label for a card's slot. Guildian slots get the bare word, and any
        /// other slot gets the title of its first target zone, so that slot must have at least one
        /// zone ID.
        /// </summary>
        public static string BuildEquipDetailsFromSlot(BuffCardSlotItemModel slotItemModel)
        {
            World.WorldModel worldModel = DIFramework.AppContext.Container.GetRegisteredInstance<World.WorldModel>();

            bool targetsGuildians = slotItemModel.AcceptsBuffTargetType(BuffTargetType.GuildianType);
            string equippedString = !targetsGuildians ? "Equipped: " + worldModel.GetZoneModelByID(slotItemModel.TargetZoneIDs[0]).zoneTitle : "Equipped";

            return equippedString;
        }

        /// <summary>
        /// Returns the first buff card slot whose active card ID equals cardID, or null when the
        /// inventory has no slot list or no slot holds that card.
        /// </summary>
        public static BuffCardSlotItemModel GetSlotContainingCard(string cardID)
        {
            List<ItemModel> allSlots = DIFramework.AppContext.Container.GetRegisteredInstance<Player.PlayerModel>().InventoryModel.GetAllItemsOfType<BuffCardSlotItemModel>();

            if (allSlots == null)
            {
                return null;
            }

            for (int i = 0; i < allSlots.Count; i++)
            {
                BuffCardSlotItemModel slotItem = allSlots[i] as BuffCardSlotItemModel;

                if (slotItem.ActiveCardID == cardID)
                {
                    return slotItem;
                }
            }

            return null;
        }

        /// <summary>
        /// True when any buff card item in the player's inventory has this ID, and false when the
        /// list is null or empty.
        /// </summary>
        public static bool DoesPlayerOwnCard(string cardID)
        {
            List<ItemModel> allCards = DIFramework.AppContext.Container.GetRegisteredInstance<Player.PlayerModel>().InventoryModel.GetAllItemsOfType<BuffCardItemModel>();

            if (allCards == null)
            {
                return false;
            }

            for (int i = 0; i < allCards.Count; i++)
            {
                if (allCards[i].ID == cardID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Worked example: Common at level 14 gives powerups 3, then level is clamped to 11, so the
        /// cost is 1.44E6 * 8 = 1.152E7. Rare at level 3 is just the table entry, 3.0E8.
        /// </summary>
        public static double GetGoldForRarityAndLevel(RarityType rarity, int level)
        {
            double cost = 0;
            double powerups = 0; // How many times to double the value from the lists

            if (level >= BASE_COST_LENGTH)
            {
                // The power is level minus 11, so level 12 costs twice entry 11 and level 13
                // costs four times entry 11.
                powerups = level - (BASE_COST_LENGTH - 1);
                level = BASE_COST_LENGTH - 1;
            }

            switch (rarity)
            {
                case RarityType.Common:
                    cost = BASE_COMMON_UPGRADE_COST[level] * Math.Pow(2, powerups);
                    break;
                case RarityType.Uncommon:
                    cost = BASE_UNCOMMON_UPGRADE_COST[level] * Math.Pow(2, powerups);
                    break;
                case RarityType.Rare:
                    cost = BASE_RARE_UPGRADE_COST[level] * Math.Pow(2, powerups);
                    break;
                case RarityType.Epic:
                    cost = BASE_EPIC_UPGRADE_COST[level] * Math.Pow(2, powerups);
                    break;
            }

            // A rarity not matched by the switch returns 0.
            return cost;
        }
    }
}
