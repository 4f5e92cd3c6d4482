/*
 * ScriptableObject describing a quest: inspector-set curves, loot, enemy and zone data, plus
 * runtime-only level, progress and recharge state. SetLevelAndPrestigeMultipliersSet clamps the
 * level, derives every stat through the QuestTypeData strategy for the QuestType, caches
 * reciprocals and raises LevelChanged. The progress and recharge methods read those values, so it
 * must run first. Progress is counted up in appliedProgress but reported inverted, as the fraction
 * remaining, and spawn, chest and guildian points are generated lazily once, then handed out in a
 * fixed cycle.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Rarity;
using World.Zones.Enemies;
using World.Zones.Guildians;
using World.Zones.Quests.QuestTypeData;
using World.Zones.Quests.QuestAbilities;

namespace World.Zones.Quests {

    // a quest model can be just used to define a quest a user must complete, 
    // or it can be used during a zone to keep track of the user's current quest status and level
    [System.Serializable]
    [CreateAssetMenu(fileName = "QuestName_QuestModel", menuName = "GuildQuest/QuestModel", order = 1)]
    public class QuestModel : ScriptableObject {

        /// <summary>
        /// The ASSET paths are project paths under Assets/_/Resources, and the RESOURCE paths are
        /// the same folders relative to that Resources root.
        /// </summary>
        public const string RESOURCE_PATH = "Quests/";

        public const string MESH_ASSET_PATH = "Assets/_/Resources/" + RESOURCE_PATH + "fbx/";
        public const string MESH_RESOURCE_PATH = RESOURCE_PATH + "fbx/";

        public const string TEX_ASSET_PATH = "Assets/_/Resources/" + RESOURCE_PATH + "tex/";
        public const string TEX_RESOURCE_PATH = RESOURCE_PATH + "tex/";

        public const string MAT_ASSET_PATH = "Assets/_/Resources/" + RESOURCE_PATH + "mat/";
        public const string MAT_RESOURCE_PATH = RESOURCE_PATH + "mat/";

        /// <summary>
        /// The number of random points generated for each kind of zone.
        /// </summary>
        const int MAX_GUILDIAN_DESTINATIONS = 50;
        const int MAX_CHEST_DROP_DESTINATIONS = 2;
        const int MAX_ENEMY_SPAWN_POINTS = 20;

        [Header("Base Parameters")]
        public string Name;
        public QuestType QuestType;
        [Range(0, 0.5f)]
        public float DamageRangeRatio;

        [Header("Curve Parameters")]
        public QuestTypeCurveParams CurrencyOutputParams;
        public QuestTypeCurveParams EffectAmountParams;
        public QuestTypeCurveParams NextLevelCostParams;
        public QuestTypeLinearDecayParams RechargeTurnsParams;
        public QuestTypeCurveParams TotalProgressParams;
        public QuestTypeCurveParams ExperienceGainedParams;
        public QuestTypeLinearGrowthParams LootDropPercentageParams;

        [Header("Loot")]
        public RarityType LootRarity;

        [Header("Enemies")]
        public EnemyZoneModel EnemyZoneModel;

        /// <summary>
        /// The runtime fields marked NonSerialized aren't saved with the asset.
        /// </summary>
        [NonSerialized]
        public bool IsRecharging;
        [NonSerialized]
        int appliedRechargeTurns;
        [NonSerialized]
        float rechargeTurnsRecip;
        [NonSerialized]
        double appliedProgress;
        [NonSerialized]
        double totalProgressRecip;

        [NonSerialized]
        Vector3[] randomGuildianDestinations;     
        [NonSerialized]
        Vector3[] randomChestDestinations;
        [NonSerialized]
        Vector3[] randomEnemySpawnPoints;

        [NonSerialized]
        int randomDestinationIndex;
        [NonSerialized]
        int randomChestDropIndex;
        [NonSerialized]
        int randomEnemySpawnIndex;

        [NonSerialized]
        bool pointsGenerated;

        public bool SkipOnRecharge = true;
        public double InitialCost = 10;
        public int MaxLevel = 200;

        /// <summary>
        /// Each entry is an x, y, z centre, with w as the half-width of the square that random
        /// points fall within.
        /// </summary>
        public Vector4[] ChestDropZonesLocal = new Vector4[]{
            new Vector4(9, 0, -5, 4),
        };

        [Header("Guildian Spawning")]
        public Vector4[] GuildianZonesLocal = new Vector4[]{
            new Vector4(0, 0, -9, 4)
        };

        [Range(1, 20)]
        public byte NumEnemiesAtMinLevel = 1;
        [Range(1, 20)]
        public byte NumEnemiesAtMaxLevel = 5;

        public Vector4[] EnemySpawnZonesLocal = new Vector4[]{
            new Vector4(0, 0, -9, 4),
        };

        private QuestTypeDataBase questTypeData;

		[Header("Abilities")]
		public QuestAbilityDataPair[] QuestAbilityDataPairs = new QuestAbilityDataPair[0];

        [HideInInspector]
        public string[] MeshRendererNames = new string[0];

        [HideInInspector]
        public int ID = -1;

        public event Action<int> LevelChanged;

        public double CurrencyOutput { get; private set; }
        public double EffectAmount { get; private set; }
        public double NextLevelCost { get; private set; }
        public int RechargeTurns { get; private set; }
        public double TotalProgress { get; private set; }
        public double ExperienceGained { get; private set; }
        public float LootDropPercentage { get; private set; }
        public int Level { get; private set; }

        public QuestTypeDataBase QuestTypeData { 
            get {
                // Rebuilt whenever the cached strategy's type differs from QuestType. For an
                // unhandled type it stays null and is retried on every access.
                if (questTypeData == null || questTypeData.QuestType != QuestType) {
                    questTypeData = getDataFromType(QuestType);
                }
                return questTypeData;
            }
        }

        void generatePoints () {

            randomGuildianDestinations = generateRandomPoints(GuildianZonesLocal, MAX_GUILDIAN_DESTINATIONS);
            randomChestDestinations = generateRandomPoints(ChestDropZonesLocal, MAX_CHEST_DROP_DESTINATIONS);
            randomEnemySpawnPoints = generateRandomPoints(EnemySpawnZonesLocal, MAX_ENEMY_SPAWN_POINTS);

            pointsGenerated = true;
        }

        /// <summary>
        /// Fills max points by cycling through the zones in turn; two zones and max 5 give zones 0,
        /// 1, 0, 1, 0. Each point offsets its zone centre by random x and z within ±w and keeps y.
        /// A null or empty zone list yields a single origin point.
        /// </summary>
        Vector3[] generateRandomPoints (Vector4[] referencePoints, int max) {

            Vector3[] randomPoints = null;

            if (referencePoints == null || referencePoints.Length == 0) {
                return new Vector3[]{ new Vector3() };
            } else {
                randomPoints = new Vector3[max];
            }
            
            // i advances only inside the inner loop, which stops once all slots are filled.
            for (int i = 0; i < randomPoints.Length; ) {

                for (int j = 0; j < referencePoints.Length && i < randomPoints.Length; j++) {

                    // The Vector4-to-Vector3 conversion drops w, so the radius isn't added to the
                    // position.
                    Vector3 referencePoint = referencePoints[j];

                    float radius = referencePoints[j].w;

                    float xRand = UnityEngine.Random.Range(-radius, radius);
                    float zRand = UnityEngine.Random.Range(-radius, radius);
                
                    Vector3 randomPoint = referencePoint + new Vector3(xRand, 0, zRand);
                    randomPoints[i] = randomPoint;

                    i++;
                }
            }

            return randomPoints;
        }

        public Vector3 GetRandomGuildianDestinationLocal () {
            if (!pointsGenerated) {
                generatePoints();
            }

            return getRandomPoint(ref randomDestinationIndex, randomGuildianDestinations);
        }

        public Vector3 GetRandomChestDropPointLocal () {
            if (!pointsGenerated) {
                generatePoints();
            }

            return getRandomPoint(ref randomChestDropIndex, randomChestDestinations);
        }

        public Vector3 GetRandomEnemySpawnPoint () {
            if (!pointsGenerated) {
                generatePoints();
            }

            return getRandomPoint(ref randomEnemySpawnIndex, randomEnemySpawnPoints);
        }

        /// <summary>
        /// Steps through the array in order and wraps at the end. The points themselves were
        /// randomized once, at generation.
        /// </summary>
        Vector3 getRandomPoint (ref int indexRef, Vector3[] randomPoints) {
            if (indexRef == randomPoints.Length) {
                indexRef = 0;
            }

            var point = randomPoints[indexRef];
            indexRef++;
            return point;
        }

        /// <summary>
        /// Clears runtime counters only; derived stats keep their last values and LevelChanged
        /// isn't raised.
        /// </summary>
        public void Reset () {
            Level = 0;
            appliedRechargeTurns = 0;
            appliedProgress = 0;
            IsRecharging = false;
        }

        public void SetLevelAndPrestigeMultipliersSet (int newLevel, Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {

            // Levels at or above MaxLevel clamp to MaxLevel - 1, so 250 with MaxLevel 200 becomes
            // 199.
            Level = newLevel < MaxLevel ? newLevel : MaxLevel - 1;
            CurrencyOutput = QuestTypeData.GetCurrencyOutput(Level, CurrencyOutputParams.BaseValue, CurrencyOutputParams.GrowthRate, CurrencyOutputParams.LimitToInfinity, zonePrestigeMultipliersSet);
            EffectAmount = QuestTypeData.GetEffectAmount(Level, EffectAmountParams.BaseValue, EffectAmountParams.GrowthRate, EffectAmountParams.LimitToInfinity, zonePrestigeMultipliersSet);
            NextLevelCost = QuestTypeData.GetNextLevelCost(Level, NextLevelCostParams.BaseValue, NextLevelCostParams.GrowthRate, NextLevelCostParams.LimitToInfinity, zonePrestigeMultipliersSet);
            RechargeTurns = QuestTypeData.GetRechargeTurns(Level, RechargeTurnsParams.DecreaseRate, RechargeTurnsParams.BaseTurns, RechargeTurnsParams.LowerLimit);
            TotalProgress = QuestTypeData.GetTotalProgress(Level, TotalProgressParams.BaseValue, TotalProgressParams.GrowthRate, TotalProgressParams.LimitToInfinity, zonePrestigeMultipliersSet);
            ExperienceGained = QuestTypeData.GetExperienceGained(Level, ExperienceGainedParams.BaseValue, ExperienceGainedParams.GrowthRate, ExperienceGainedParams.LimitToInfinity, zonePrestigeMultipliersSet);
            LootDropPercentage = QuestTypeData.GetLootDropPercentage(Level, LootDropPercentageParams.Y_Intersect, LootDropPercentageParams.Slope);
            // Stored on the cached strategy object, so it persists until the QuestType changes.
            QuestTypeData.GuildianAbilityPrestigeMultiplier = zonePrestigeMultipliersSet.GuildianAbilityPrestigeMultiplier;

			// Cached so the normalized getters multiply instead of divide; a zero total makes them
			// return 0.
			rechargeTurnsRecip = RechargeTurns == 0 ? 0 : 1f / RechargeTurns;
            totalProgressRecip = TotalProgress == 0 ? 0 : 1f / TotalProgress;

            if (LevelChanged != null) {
                LevelChanged(Level);
            }
        }

        /// <summary>
        /// Advances one turn. When RechargeTurns is reached, the counters and progress reset and
        /// recharge ends. The result is true once not recharging; with 3 recharge turns, a
        /// recharging quest returns false, false, true.
        /// </summary>
        public bool IncrementRechargeTurn () {
            appliedRechargeTurns++;
            if (appliedRechargeTurns >= RechargeTurns) {
                appliedRechargeTurns = 0;
                appliedProgress = 0;
                IsRecharging = false;
            }
            return !IsRecharging;
        }

        public void IncrementRechargeTurns (int numTurns) {
            // Turns past the limit are dropped, not carried into the next recharge.
            appliedRechargeTurns += numTurns;
            if (appliedRechargeTurns >= RechargeTurns) {
                appliedRechargeTurns = 0;
                appliedProgress = 0;
                IsRecharging = false;
            }
        }

        public void SetRechargeTurnsElapsed (int elapsedRechargeTurns) {
            // Clamped to RechargeTurns, but reaching it doesn't end recharge or reset progress.
            appliedRechargeTurns = elapsedRechargeTurns > RechargeTurns ? RechargeTurns : elapsedRechargeTurns;
        }

        public int GetRechargeTurnsElapsed () {
            return appliedRechargeTurns;
        }

        public int GetRemainingRechargeTurns () {
            return RechargeTurns - appliedRechargeTurns;
        }

        public bool ApplyProgress (double progress) {
            // Capped at TotalProgress and floored at 0, so a negative amount lowers progress. For
            // example, 90 of 100 plus 15 stores 100 and returns true.
            if (appliedProgress + progress > TotalProgress) {
                appliedProgress = TotalProgress;
            } else {
                appliedProgress += progress;
            }

			if (appliedProgress < 0) {
				appliedProgress = 0;
			}

            return appliedProgress >= TotalProgress;
        }

        /// <summary>
        /// 25 applied of 100 returns 0.75; a fresh quest returns 1 and a completed one returns 0.
        /// </summary>
        public float GetNormalizedProgress () {
            // inverted normalized progress
			return (float)((TotalProgress - appliedProgress) * totalProgressRecip);
        }

        /// <summary>
        /// Inverse of the getter: 0.75 sets 25 of 100. The input isn't clamped.
        /// </summary>
        public void SetNormalizedProgress (float normalizedProgress) {
            // inverted normalized progress
            appliedProgress = TotalProgress * (1f - normalizedProgress);
        }

        public float GetCurrentNormalizedRecharge () {
            // For example, 2 of 4 turns gives 0.5.
            return appliedRechargeTurns * rechargeTurnsRecip;
        }

        QuestTypeDataBase getDataFromType (QuestType questType) {
            // Only Boss and Battle take DamageRangeRatio; other types log an error and return
            // null.
            switch (questType) {
                case QuestType.Boss:
                    return new BossQuestTypeData(DamageRangeRatio);
                case QuestType.Battle:
                    return new BattleQuestTypeData(DamageRangeRatio);
                case QuestType.Explore:
                    return new ExploreQuestTypeData();
                case QuestType.Special:
                    return new SpecialQuestTypeData();
                default:
                    UnityEngine.Debug.LogError("IQuestTypeData for QuestType " + questType + " undefined.");
                    return null;
            }
        }
    }
}
