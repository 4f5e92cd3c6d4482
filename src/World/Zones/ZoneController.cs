/*
 * Runtime controller for one zone: it derives the zone index from the model's ID, drives the
 * zone's turn clock, and relays outside events into the ZoneModel. Player buffs aimed at this
 * zone, or at every zone, rescale the turn delay or the model's gold and XP multipliers. Guildhall
 * events refresh the zone's rally quest caps. Each completed turn advances the model's rolling
 * earnings window, which the per-minute rate getters divide by the turn delay.
 */
using UnityEngine;
using Player;
using Inventory.Buffs;
using Inventory.Guildians;
using Prestige;
using System;
using TurnBased;
using System.Collections.Generic;
using System.Linq;
using DIFramework;
using World.Zones.Cities;
using World.Zones.Quests;
using World.Commands;

namespace World.Zones
{
    public class ZoneController
    {
        /// <summary>
        /// The rate getters rely on this size: dividing the window sum by the turn delay gives a
        /// per-minute figure only because the window is 60 turns long.
        /// </summary>
        private const int NUM_SAMPLES = 60; // 1 minute at 1 turn per second

        public ZoneView                zoneView;

        public int                     ZoneIndex;
        
        public List<CityController>    CityControllers                = new List<CityController>();
        /// <summary>
        /// Filled through AddQuestNodeController, which rejects duplicate zone indices; it stays in
        /// insertion order until OrderQuestNodeControllers runs.
        /// </summary>
        public List<QuestNodeController> AllQuestNodeControllersInZone = new List<QuestNodeController>();
        
        private ActiveItemBuffsCollection   playerActiveBuffs;

        public ZoneController(ZoneModel zoneModel)
        {
            ZoneModel = zoneModel;
            // checkID throws for IDs without the "zone" prefix or with a numeric suffix above 255,
            // so a malformed model fails construction here.
            ZoneIndex = checkID(zoneModel.ID);
            ID = zoneModel.ID;
            playerActiveBuffs = AppContext.Container.GetRegisteredInstance<PlayerModel>().ActiveItemBuffsCollection;
            playerActiveBuffs.BuffApplied += onPlayerBuffsAdded;
            playerActiveBuffs.BuffRemoved += onPlayerBuffsRemoved;
            
            TurnDispatcher = new TurnDispatcher(ZoneIndex + 1, 1f);

            TurnDispatcher.OnAllTurnsDispatched += OnAllTurnsDipatched;

            // Sizes the model's gold and XP sample arrays. AddToZoneEarning, the
            // PrestigeDifficultyType setter and the rate getters all index these arrays, so this
            // must run before any turn.
            ZoneModel.Init(NUM_SAMPLES);

            for (int i = 0; i < ZoneModel.CityModels.Length; i++)
            {
                for (int j = 0; j < ZoneModel.CityModels[i].GuildhallModels.Length; j++)
                {
                    ZoneModel.CityModels[i].GuildhallModels[j].GuildianEquipped +=
                        OnGuildhallEquipped;
                    ZoneModel.CityModels[i].GuildhallModels[j].GuildianCleared +=
                        OnGuildhallCapacityUpdate;
                    ZoneModel.CityModels[i].GuildhallModels[j].GuildhallCapacityUpdated +=
                        OnGuildhallCapacityUpdate;
                    ZoneModel.CityModels[i].GuildhallModels[j].GuildhallGildingCapacityChanged +=
                        OnGuildhallCapacityUpdate;
                }
            }
        }


        public string     ID              {get; private set;}
        public ZoneModel  ZoneModel       {get; private set;}
        public TurnDispatcher TurnDispatcher  {get; private set;}

        #region Buffs

        private void onPlayerBuffsAdded(BuffModel buffModel)
        {
            updateZoneBuffs(buffModel, true);
        }

        private void onPlayerBuffsRemoved(BuffModel buffModel)
        {
            updateZoneBuffs(buffModel, false);
        }

        private void updateZoneBuffs(BuffModel buffModel, bool isAdded)
        {
            // The buff's sub-type holds a zone index as text, e.g. "2" for zone2 or "-1" for all
            // zones. A non-numeric value makes int.Parse throw.
            int zoneIndex    = int.Parse(buffModel.BuffTargetSubType.RawVal);
            bool IsZoneValid = (zoneIndex == ZoneIndex) || (zoneIndex == -1); // -1 represents "all zones"

            // Invalid buff. Leave.
            if (buffModel.BuffTargetType != BuffTargetType.Zone || !IsZoneValid)
            {
                return;
            }

            // Assuming the apply type is always percent.
            // Can be updated later if this change based on the UI text.
            if (buffModel.BuffApplicationType != BuffApplicationType.Percent)
            {
                Debug.LogWarning(buffModel.BuffApplicationType + " zone speed not supported.");
                return;
            }

            switch (buffModel.BuffEffectType)
            {
                case BuffEffectType.Speed:
                    updateZoneSpeed(buffModel, isAdded);
                    break;
                case BuffEffectType.GoldCurrency:
                    updateZoneGoldMultiplier(buffModel, isAdded);
                    break;
                case BuffEffectType.Experience:
                    updateZoneXpMultiplier(buffModel, isAdded);
                    break;
                default:
                    Debug.LogWarning("Unsupported zone buff effect type: " + buffModel.BuffEffectType);
                    break;
            }
        }

        private void updateZoneSpeed(BuffModel buffModel, bool isAdded)
        {
            // The buff will always be greater than 100 (1) and restored to exactly 1 after being removed. (i.e. 120% to 100%, 200% to 100%, etc)
            // Therefore we should be able to remove the buff model amount after adding it to reverse the effect.
            float multiplier = isAdded ? (1 / (float)buffModel.BuffAmount) : (float)buffModel.BuffAmount;
            // Example: adding a 2.0 buff turns a 1 s delay into 0.5 s, halving the time per turn;
            // removing it multiplies by 2.0, back to 1 s.
            TurnDispatcher.TurnDelaySec *= multiplier;
        }

        private void updateZoneGoldMultiplier(BuffModel buffModel, bool isAdded)
        {
            // Gold and XP run the other way from speed: adding multiplies the model's multiplier
            // by the amount and removing divides it back, e.g. 1 → 1.5 → 1.
            float multiplier = isAdded ? (float) buffModel.BuffAmount : (1 / (float) buffModel.BuffAmount);
            ZoneModel.BuffedGoldMultiplier *= multiplier;
        }

        private void updateZoneXpMultiplier(BuffModel buffModel, bool isAdded)
        {
            float multiplier = isAdded ? (float) buffModel.BuffAmount : (1 / (float) buffModel.BuffAmount);
            ZoneModel.BuffedXpMultiplier *= multiplier;
        }

        #endregion

        public void AddQuestNodeController(QuestNodeController questNodeController)
        {
            for (int i = 0; i < AllQuestNodeControllersInZone.Count; i++)
            {
                // Uniqueness is by ZoneBasedIndex. A second controller for an occupied index is
                // dropped with a warning even when it is a different object.
                if (AllQuestNodeControllersInZone[i].QuestNodeModel.ZoneBasedIndex == questNodeController.QuestNodeModel.ZoneBasedIndex)
                {
                    Debug.LogWarning("QuestNodeController for Zone based index " + questNodeController.QuestNodeModel.ZoneBasedIndex + " already exists, ignoring.");
                    return;
                }
            }

            int questNodeIndex = AllQuestNodeControllersInZone.IndexOf(questNodeController);
			if (questNodeIndex == -1) 
			{
				AllQuestNodeControllersInZone.Add (questNodeController);
			}
        }

        public void OrderQuestNodeControllers()
        {
            // OrderBy plus ToList builds a new list, so any code still holding the old list
            // reference keeps the unsorted instance.
            AllQuestNodeControllersInZone = AllQuestNodeControllersInZone.OrderBy(x => x.QuestNodeModel.ZoneBasedIndex).ToList();
        }

        private int checkID(string ID)
        {
            if (!ID.StartsWith("zone"))
            {
                throw new System.Exception("Zone ID must start with zone");
            }
            // Example: "zone12" becomes "12" and parses to 12, while a non-numeric remainder such
            // as "zoneA" throws from int.Parse.
            string removedZone = ID.Replace("zone", string.Empty);
            int zoneIndex      = int.Parse(removedZone);

            if (zoneIndex > 255)
            {
                throw new System.Exception("Zone ID number suffix must be between 0 and 255 inclusive.");
            }
            return zoneIndex;
        }

        public CityController GetCityContrllerByID(string ID)
        {
			for (int i = 0; i < CityControllers.Count; i ++) 
			{
                CityController cityController = CityControllers[i];
                if (cityController.ID == ID)
                {
                    return cityController;
                }
			}
            return null;
        }
        
        public void UpdatePrestigeDifficultyBossMask(int questIndex)
        {
            // Counts the boss nodes that come before questIndex in ZoneBasedIndex order, and that
            // count becomes the bit position in the model's boss mask. A node is a boss when its
            // first available quest is a Boss quest. Example: for nodes [boss, normal, boss, boss]
            // with questIndex 3, the bosses at 0 and 2 are counted, giving bit 2.
            byte shiftedBossIndexBitMask = 0;
            ZoneModel zoneModel = ZoneModel;
            for (int i = 0; i < zoneModel.AllQuestNodeModelsInZone.Count; i++)
            {
                QuestModel questModel = zoneModel.AllQuestNodeModelsInZone[i].AvailableQuestModels[0];
                if (questModel.QuestType == QuestType.Boss)
                {
                    if(i == questIndex)
                    {
                        break;
                    }
                    shiftedBossIndexBitMask++;
                }          
            }
            // The model records the bit only when the current difficulty is its highest available
            // one.
            zoneModel.UpdatePrestigeBossProgress(shiftedBossIndexBitMask);
        }

        public void SetZoneRenderingActive(bool active)
        {
            for (int i = 0; i < zoneView.zoneCameras.Length; i++) 
            {
                zoneView.zoneCameras [i].enabled = active;
            }
        }

        public void OnAllTurnsDipatched()
        {
            ZoneModel.OnZonesTurnCompleted();
        }
        
        private void OnGuildhallEquipped(GuildianItemModel guildianItemModel)
        {
            OnGuildhallCapacityUpdate();
        }

        private void OnGuildhallCapacityUpdate()
        {
            // All four guildhall events end here, so any equip, clear, capacity or gilding change
            // recomputes caps for every rally quest in the zone.
            UpdateRallyNodeCapsSCMD.UpdateAllRallyQuestsInZone(ZoneModel);
        }

        public double GetGoldGenRatePerMin()
        {
            // Example: with a 0.5 s delay, 60 samples cover 30 s, so dividing the sum by 0.5
            // doubles it to a per-minute figure. With a 1 s delay the sum is returned unchanged.
            return (ZoneModel.GetGoldEarnedRate() / TurnDispatcher.TurnDelaySec);
        }

        public double GetXPGenRatePerMin()
        {
            return (ZoneModel.GetXPEarnedRate() / TurnDispatcher.TurnDelaySec);
        }
    }
}
