/*
 * Holds one guildhall's tunable settings and live upgrade state: a capacity level clamped between
 * InitialCapacity and MaxCapacity, a spawn-turn count clamped between MinSpawnTurns and
 * InitialSpawnTurns, the equipped guildian checked against a type blocklist, and gilding flags.
 * Each state change goes through a property setter that raises the matching event. Both upgrade
 * setters also raise GuildhallMaxUpgraded once both tracks reach their limits. Upgrade prices grow
 * linearly with the number of steps already taken from the initial value. Initialize moves both
 * tracks to their starting values and should run before the model is used.
 */
using Inventory.Guildians;
using Prestige;
using UnityEngine;
using System;

namespace World.Zones.Guildhalls
{
    [Serializable]
    public class GuildhallModel
    {
        /// <summary>
        /// The RESOURCE paths are relative to a Resources folder for Resources.Load, while the
        /// ASSET paths name the same folders as project paths.
        /// </summary>
        public const string RESOURCE_PATH = "Guildhalls/";
        public const string MESH_ASSET_PATH = "Assets/_/Resources/Guildhalls/fbx/";
        public const string MESH_RESOURCE_PATH = RESOURCE_PATH + "fbx/";
        public const string TEX_ASSET_PATH = "Assets/_/Resources/Guildhalls/tex/";
        public const string TEX_RESOURCE_PATH = RESOURCE_PATH + "tex/";
        public const string MAT_ASSET_PATH = "Assets/_/Resources/Guildhalls/mat/";
        public const string MAT_RESOURCE_PATH = RESOURCE_PATH + "mat/";

        public event Action<GuildianItemModel> GuildianEquipped;
        public event Action GuildianCleared;
        public event Action SpawnTimeUpdated;
        public event Action GuildhallCapacityUpdated;
        public event Action GuildhallMaxUpgraded;
        public event Action GuildhallGildingCapacityChanged;

        [HideInInspector] public PrestigeMultipliersSet ZonePrestigeMultipliersSet;

        public double CapacityInitialCost = 1;
        public double CapacityIncreaseCostPerLevel = 1;
        public int MaxCapacity = 100;
        public int GildingUnlockCost = 1000;
        public float GildedMaxCapacityRatio = 0.5f;
        public GuildianType[] RestrictedGuildianTypes = new GuildianType[0];

        [HideInInspector] public bool HasUnlockedGilding;
        [HideInInspector] public bool HasGildedDoubleSpawn;

        private bool hasGildedMaxCapacity;
        [HideInInspector] 
        public bool HasGildedMaxCapacity
        {
            get { return hasGildedMaxCapacity; }
            // Raises GuildhallGildingCapacityChanged on every assignment, including one that
            // repeats the current value.
            set 
            { 
                hasGildedMaxCapacity = value;
                if (GuildhallGildingCapacityChanged != null) GuildhallGildingCapacityChanged();
            }
        }

        public int InitialCapacity;

        private int currentCapacity;
        public int CurrentCapacity
        {
            get { return currentCapacity; }
            set
            {
                // Clamps into InitialCapacity..MaxCapacity: with InitialCapacity 1 and MaxCapacity
                // 100, setting 0 stores 1 and setting 150 stores 100. The update event fires even
                // when the stored value does not change.
                if (value < InitialCapacity)
                    currentCapacity = InitialCapacity;
                else if (value > MaxCapacity)
                    currentCapacity = MaxCapacity;
                else
                    currentCapacity = value;

                if (GuildhallCapacityUpdated != null)
                    GuildhallCapacityUpdated();

                // Fires on each assignment made while fully upgraded, not only on the transition,
                // so listeners may receive it repeatedly.
                if (GuildhallMaxUpgraded != null && IsMaxUpgraded())
                    GuildhallMaxUpgraded();
            }
        }

        public int InitialSpawnTurns;
        public double SpawnTimeInitialCost = 1;
        public double SpawnTimeIncreaseCostPerLevel = 1;
        public int MinSpawnTurns = 1;

        private int currentSpawnTurns;
        public int SpawnTurns
        {
            get { return currentSpawnTurns; }
            set
            {
                // Lower is better here, and the range is MinSpawnTurns..InitialSpawnTurns: with 2
                // and 10, setting 1 stores 2 and setting 12 stores 10.
                if (value > InitialSpawnTurns)
                    currentSpawnTurns = InitialSpawnTurns;
                else if (value < MinSpawnTurns)
                    currentSpawnTurns = MinSpawnTurns;
                else
                    currentSpawnTurns = value;

                if (SpawnTimeUpdated != null)
                    SpawnTimeUpdated();

                if (GuildhallMaxUpgraded != null && IsMaxUpgraded())
                    GuildhallMaxUpgraded();
            }
        }

        public int TotalSpawnTurns
        {
            // The setter already clamps, so this can differ from SpawnTurns only while the backing
            // field is still 0 before the first assignment.
            get { return SpawnTurns >= MinSpawnTurns ? SpawnTurns : MinSpawnTurns; }
        }

        private GuildianItemModel guildianItemModel;
        public GuildianItemModel GuildianItemModel
        {
            get { return guildianItemModel; }
            set
            {
                if (value != guildianItemModel)
                {
                    // A restricted type is rejected with a warning and leaves the current guildian
                    // in place; null always passes and clears the slot.
                    if (value != null && IsGuildianTypeRestricted(value.GuildianType))
                    {
                        Debug.LogWarning("GuildhallModel can't equip restricted guildian: " + value.GuildianType);
                        return;
                    }

                    guildianItemModel = value;

                    if (guildianItemModel == null && GuildianCleared != null)
                        GuildianCleared();

                    else if (guildianItemModel != null && GuildianEquipped != null)
                        GuildianEquipped(guildianItemModel);
                }
            }
        }

        public bool IsGuildianTypeRestricted(GuildianType guildianType)
        {
            for (int i = 0; i < RestrictedGuildianTypes.Length; i++)
            {
                if (RestrictedGuildianTypes[i] == guildianType)
                    return true;
            }

            return false;
        }

        public int GetCurrentCapacityWithGilding()
        {
            return currentCapacity + (!HasGildedMaxCapacity ? 0 : GetGildedAdditionalCapacity());
        }

        public int GetGildedAdditionalCapacity()
        {
            // Rounds half up to an integer: ratio 0.25 with MaxCapacity 10 gives 2.5 + 0.5 = 3,
            // and ratio 0.5 with 100 gives 50. The result is added on top of currentCapacity, so
            // the gilded total can exceed MaxCapacity.
            return (int)(GildedMaxCapacityRatio * MaxCapacity + 0.5f);
        }

        public double GetNextCapacityCost(int capacity)
        {
            // The level is the number of steps above InitialCapacity: initial 5, capacity 8, base
            // cost 10 and step 2 give 10 + 3 * 2 = 16. Spawn time counts its steps downward from
            // InitialSpawnTurns instead.
            return GetNextLevelCost(capacity - InitialCapacity, CapacityInitialCost, CapacityIncreaseCostPerLevel);
        }

        public double GetNextSpawnTimeCost(int spawnTurns)
        {
            return GetNextLevelCost(InitialSpawnTurns - spawnTurns, SpawnTimeInitialCost, SpawnTimeIncreaseCostPerLevel);
        }

        private double GetNextLevelCost(int level, double initialCost, double increasePerLevel)
        {
            return initialCost + level * increasePerLevel;
        }

        public bool IsMaxUpgraded()
        {
            // Gilding plays no part in this check.
            return currentCapacity == MaxCapacity && currentSpawnTurns == MinSpawnTurns;
        }

        public void Initialize(PrestigeMultipliersSet zonePrestigeMultipliersSet)
        {
            // Each setter raises its events here, before ZonePrestigeMultipliersSet is replaced,
            // so handlers that run during these two assignments still see the earlier set.
            CurrentCapacity = InitialCapacity;
            SpawnTurns = InitialSpawnTurns;
            ZonePrestigeMultipliersSet = zonePrestigeMultipliersSet;
        }

    }
}
