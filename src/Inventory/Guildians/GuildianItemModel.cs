/*
 * Holds one guildian's base stats, per-level scales, abilities and star-point upgrades, and
 * derives its leveled stats from them. The constructor parses a JSON custom-data string into the
 * stats and builds one ability object per entry of three parallel comma-separated lists. The
 * star-point model feeds the stat getters through its per-stat upgrade counts, and feeds
 * GetUpgradeLevel, which decides which abilities GetActiveAbilities exposes. Buff query results
 * are written in from outside and carried along by CopyTo, while Clone copies only the main data.
 */
using UnityEngine;
using Inventory.Cards.Guildians.Abilities;
using Player;
using System.Collections.Generic;
using System;
using System.Globalization;

namespace Inventory.Guildians
{
	public class GuildianItemModel : ItemModel {
		public const string EQUIPMENT_DATA_KEY = "EquipmentData";
		public const string NUM_SPAWN_UPGRADES_KEY = "NumSpawnUpgrades";
		public const string NUM_SPAWN_MAX_KEY = "NumSpawnedMax";
		public const string STAR_POINTS_KEY = "StarPoints";
		/// <summary>
		/// Each star-point upgrade of a stat adds this fraction to the multiplier on that stat's
		/// per-level growth; see GetLeveledAndStarPointHitpoints.
		/// </summary>
		public const float STAR_POINTS_MULTIPLIER_RATIO = 0.2f;

		public GuildianType GuildianType;
		//stats at level 1 for each guildian
		public double HitPoints;
		public float HitPointsLevelScale;
		public double Attack;
		public float AttackLevelScale;
		public double Defense;
		public float DefenseLevelScale;
		public double Exploration;
		public float ExplorationLevelScale;
		//abilities
		public GuildianAbilityBase[] GuildianAbilities;
		//number of guildians we'll can equip out of stackedCount
		public int NumEquipped;

		/// <summary>
		/// Set by GuildianItemStatsUpdateController from the leveled stat plus matching buffs.
		/// StatsEqual and copyInstanceDataTo include these four fields.
		/// </summary>
		public BuffQueryResult HitPointsBuffQueryResult;
		public BuffQueryResult AttackBuffQueryResult;
		public BuffQueryResult DefenseBuffQueryResult;
		public BuffQueryResult ExploreBuffQueryResult;
		public StarPointsModel StarPointsModel = new StarPointsModel();

		private GuildianAbilityBase[] lastReturnedAbilitiesArray; //the last return variable value from getActiveAbilities()
		/// <summary>
		/// Fixed arrays reused by GetActiveAbilities so that repeated calls allocate nothing.
		/// Callers receive these same instances, and their contents are overwritten when the
		/// upgrade level changes.
		/// </summary>
		private GuildianAbilityBase[] emptyAbilitiesArray = new GuildianAbilityBase[0];
		private GuildianAbilityBase[] singleAbilityArray = new GuildianAbilityBase[1];
		private GuildianAbilityBase[] twoAbilitiesArray = new GuildianAbilityBase[2];
		/// <summary>
		/// -1 never matches a real upgrade level (0 or 4), so the first GetActiveAbilities call
		/// always computes.
		/// </summary>
		private int lastCachedUpgradeLevel = -1;

		public GuildianItemModel() {
			
		}

		public GuildianItemModel (string id, string name, string description, Rarity.RarityType rarityType, int stackedCount, 
		                          string[] firstTimeRewardIDs, bool showFirstTimeReward, string customData = null):
			base(id, name, description, ItemType.Guildian, rarityType, stackedCount, firstTimeRewardIDs, showFirstTimeReward)
		{
			if (customData != null) {
				GuildianItemModelRaw guildianItemRaw = JsonUtility.FromJson<GuildianItemModelRaw>(customData);
				// The raw fields are strings, so every number goes through an explicit parse,
				// which uses the invariant culture's number format.
				this.GuildianType = (GuildianType)Int32.Parse(guildianItemRaw.GuildianType, CultureInfo.InvariantCulture);
				this.HitPoints = Double.Parse(guildianItemRaw.HitPoints, CultureInfo.InvariantCulture);
				this.HitPointsLevelScale = float.Parse(guildianItemRaw.HitPointsLevelScale, CultureInfo.InvariantCulture);
				this.Attack = Double.Parse(guildianItemRaw.Attack, CultureInfo.InvariantCulture);
				this.AttackLevelScale = float.Parse(guildianItemRaw.AttackLevelScale, CultureInfo.InvariantCulture);
				this.Defense = Double.Parse(guildianItemRaw.Defense, CultureInfo.InvariantCulture);
				this.DefenseLevelScale = float.Parse(guildianItemRaw.DefenseLevelScale, CultureInfo.InvariantCulture);
				this.Exploration = Double.Parse(guildianItemRaw.Exploration, CultureInfo.InvariantCulture);
				this.ExplorationLevelScale = float.Parse(guildianItemRaw.ExplorationLevelScale, CultureInfo.InvariantCulture);

				//parse the three arrays
				string[] abilityamountsSplit = guildianItemRaw.AbilityAmounts.Trim().Split(',');
				// An empty or whitespace-only list splits into one empty token, and Double.Parse
				// throws a FormatException on it.
				double[] amounts = new double[abilityamountsSplit.Length];
				for (int j = 0; j < amounts.Length; j++) {
					amounts[j] = Double.Parse(abilityamountsSplit[j], CultureInfo.InvariantCulture);
				}
				
				string[] abilityAmountScalesSplit = guildianItemRaw.AbilityAmountLevelScales.Trim().Split(',');
				float[] amountScales = new float[abilityAmountScalesSplit.Length];
				for (int j = 0; j < amountScales.Length; j++) {
					amountScales[j] = float.Parse(abilityAmountScalesSplit[j], CultureInfo.InvariantCulture);
				}
				
				string[] guildianAbilitiesSplit = guildianItemRaw.GuildianAbilities.Trim().Split(',');
				GuildianAbilityType[] guildianAbilitytypes = new GuildianAbilityType[guildianAbilitiesSplit.Length];
				for (int j = 0; j < guildianAbilitytypes.Length; j++) {
					guildianAbilitytypes[j] = (GuildianAbilityType)Int32.Parse(guildianAbilitiesSplit[j], CultureInfo.InvariantCulture);
				}
				
				// The three lists are matched by index, so entry j of each list describes ability
				// j. Three entries in each list produce three abilities; any count mismatch throws
				// before any ability is built.
				if (amounts.Length != amountScales.Length || amountScales.Length != guildianAbilitytypes.Length) {
					throw new Exception("Guildian AbilityAmounts, AbilityAmountLevelScales and AbilityTypes must match (must have same number of entries)");
				}
				
				this.GuildianAbilities = new GuildianAbilityBase[guildianAbilitytypes.Length];
				for (int j = 0; j < this.GuildianAbilities.Length; j++) {
					GuildianAbilityType abilityType = guildianAbilitytypes[j];
					double amount = amounts[j];
					float amountScale = amountScales[j];
					// A type not handled in this switch leaves its slot null, and
					// GetActiveAbilities treats null slots as absent. Attack-based abilities also
					// receive the base Attack and its scale, and PrestigeAttack uses only those,
					// ignoring the parsed amount and scale.
					switch (abilityType) {
					case GuildianAbilityType.BossAttack:
						this.GuildianAbilities[j] = new BossAttackAbility(amount, amountScale, this.Attack, this.AttackLevelScale, this);
						break;
					case GuildianAbilityType.NonBossAttack:
						this.GuildianAbilities[j] = new NonBossAttackAbility(amount, amountScale, this.Attack, this.AttackLevelScale, this);
						break;
					case GuildianAbilityType.DefendAll:
						this.GuildianAbilities[j] = new DefendAllAbility(amount, amountScale, this);
						break;
					case GuildianAbilityType.HealAll:
						this.GuildianAbilities[j] = new HealAllAbility(amount, amountScale, this);
						break;
					case GuildianAbilityType.NodeGoldReward:
						this.GuildianAbilities[j] = new NodeGoldRewardAbility(amount, amountScale, this);
						break;
					case GuildianAbilityType.XpBoost:
						this.GuildianAbilities[j] = new NodeXpBoostAbility(amount, amountScale, this);
						break;
					case GuildianAbilityType.PrestigeAttack:
						this.GuildianAbilities[j] = new PrestigeAttackAbility(this.Attack, this.AttackLevelScale, this);
						break;
					case GuildianAbilityType.HealAllToFullOnDeath:
						this.GuildianAbilities[j] = new HealAllToFullOnDeathAbility(amount, amountScale, this);
						break;
					case GuildianAbilityType.DeflectAllDamage:
						this.GuildianAbilities[j] = new DeflectAllDamage(amount, amountScale, this);
						break;
					case GuildianAbilityType.AttackOnDeath:
						this.GuildianAbilities[j] = new AttackOnDeathAbility(amount, amountScale, this);
						break;
					case GuildianAbilityType.Sidekick:
						this.GuildianAbilities[j] = new SidekickAbility(amount, amountScale, this);
						break;
					case GuildianAbilityType.CriticalAttack:
						this.GuildianAbilities[j] = new CriticalAttackAbility(amount, amountScale, this);
						break;
					case GuildianAbilityType.MultFinalNodeGold:
						this.GuildianAbilities[j] = new MultiplyFinalNodeGoldAbility(amount, amountScale, this);
						break;
					case GuildianAbilityType.MultFinalNodeXP:
						this.GuildianAbilities[j] = new MultiplyFinalNodeXPAbility(amount, amountScale, this);
						break;
					case GuildianAbilityType.EnemyCountDamageMult:
						this.GuildianAbilities[j] = new EnemyCountDamageMultAbility(amount, amountScale, this);
						break;
					case GuildianAbilityType.ExploreAll:
						this.GuildianAbilities[j] = new ExploreAllAbility(amount, amountScale, this);
						break;
					case GuildianAbilityType.Radar:
						this.GuildianAbilities[j] = new RadarAbility(amount, amountScale, this);
						break;
					}
				
				}
			}
		}

		public int NumEquipableRemaining {
			get {
				// Copies in the stack not yet equipped; for example, StackedCount 3 with
				// NumEquipped 1 leaves 2.
				return this.StackedCount - this.NumEquipped;
			}
		}

		/// <summary>
		/// Returns the abilities unlocked at the current upgrade level, cached until that level
		/// changes. With exactly two ability slots at level 4, it returns both slots, or the single
		/// non-null one. In every other case it returns only slot 0, or an empty array if slot 0 is
		/// null.
		/// </summary>
		public GuildianAbilityBase[] GetActiveAbilities () {
			int upgradeLevel = this.GetUpgradeLevel();
			if (upgradeLevel == this.lastCachedUpgradeLevel) {
				return this.lastReturnedAbilitiesArray;
			}

			this.lastCachedUpgradeLevel = upgradeLevel;

			// An ability array with no non-null entry is logged as an error and yields the empty
			// array.
			bool hasAbilities = false;
			for (int i = 0; i < this.GuildianAbilities.Length; i++) {
				if (this.GuildianAbilities[i] != null) {
					hasAbilities = true;
					break;
				}
			}

			if (!hasAbilities) {
				Debug.LogError("Guildian " + this.Name + " doesn't have any GuildianAbilities.");
				this.lastReturnedAbilitiesArray = this.emptyAbilitiesArray;
				return this.emptyAbilitiesArray;
			}

			// GetUpgradeLevel returns 4 only at the top ascension state. Below that the level is
			// 0, so a second ability stays locked and only slot 0 can be returned.
			if (GuildianAbilities.Length == 2 && upgradeLevel == 4) {
				if (GuildianAbilities[0] != null && GuildianAbilities[1] != null) {
					this.twoAbilitiesArray[0] = this.GuildianAbilities[0];
					this.twoAbilitiesArray[1] = this.GuildianAbilities[1];
					this.lastReturnedAbilitiesArray = this.twoAbilitiesArray;
					return this.twoAbilitiesArray;
				} else {
					this.singleAbilityArray[0] = this.GuildianAbilities[0] == null ? this.GuildianAbilities[1] : this.GuildianAbilities[0];
					this.lastReturnedAbilitiesArray = this.singleAbilityArray;
					return this.singleAbilityArray;
				}

			} else if (this.GuildianAbilities[0] != null) {
				this.singleAbilityArray[0] = this.GuildianAbilities[0];
				this.lastReturnedAbilitiesArray = this.singleAbilityArray;
				return this.singleAbilityArray;
			} else {
				this.lastReturnedAbilitiesArray = this.emptyAbilitiesArray;
				return this.emptyAbilitiesArray;
			}
		}

		public void ParseStarPointsModel(Dictionary<string, string> customData) {
			// Without the key, the current StarPointsModel is left unchanged.
			if (customData != null && customData.ContainsKey(STAR_POINTS_KEY)) {
				this.StarPointsModel = new StarPointsModel(customData[STAR_POINTS_KEY]);
			}
		}

		//provide argument as player's current level
		public double GetLeveledAndStarPointHitpoints(int playerLevel) {
			// Star-point upgrades scale only the per-level growth, not the base value. Example:
			// HitPoints 100, 5 HP upgrades, level 10 and scale 3 give 100 + (5*0.2+1)*10*3 = 160.
			// The other three getters use the same formula with their own stat and upgrade count.
			return this.HitPoints + (this.StarPointsModel.NumHPUpgrades * STAR_POINTS_MULTIPLIER_RATIO + 1f) * playerLevel *this.HitPointsLevelScale;
		}

		//provide argument as player's current level
		public double GetLeveledAndStarPointAttack(int playerLevel) {
			return this.Attack + (this.StarPointsModel.NumAttackUpgrades * STAR_POINTS_MULTIPLIER_RATIO + 1f) * playerLevel *this.AttackLevelScale;
		}

		//provide argument as player's current level
		public double GetLeveledAndStarPointDefense(int playerLevel) {
			return this.Defense + (this.StarPointsModel.NumDefenseUpgrades * STAR_POINTS_MULTIPLIER_RATIO + 1f) * playerLevel*this.DefenseLevelScale;
		}
		
		//provide argument as player's current level
		public double GetLeveledAndStarPointExplore(int playerLevel) {
			return this.Exploration + (this.StarPointsModel.NumAdventureUpgrades * STAR_POINTS_MULTIPLIER_RATIO + 1f) * playerLevel *this.ExplorationLevelScale;
		}

		public override int GetUpgradeLevel () {
			int ascensionState = this.StarPointsModel.GetZeroBasedAscensionState();
			// Ascension states 1 to 3 collapse to 0, so only the top state (20 or more total
			// upgrades) yields a nonzero upgrade level.
			return ascensionState == 4? ascensionState : 0;
		}

		public override void CopyMainDataFrom (ItemModel source)
		{
			GuildianItemModel src = source as GuildianItemModel;
			// Only another GuildianItemModel can supply these fields; anything else throws before
			// any field changes.
			if (src == null) throw new Exception("Must be GuildianItemModel");

			base.CopyMainDataFrom(source);//do base first, in case we messed something up
			this.GuildianType = src.GuildianType;
			this.HitPoints = src.HitPoints;
			this.HitPointsLevelScale = src.HitPointsLevelScale;
			this.Attack = src.Attack;
			this.AttackLevelScale = src.AttackLevelScale;
			this.Defense = src.Defense;
			this.DefenseLevelScale = src.DefenseLevelScale;
			this.Exploration = src.Exploration;
			this.ExplorationLevelScale = src.ExplorationLevelScale;
			if (src.GuildianAbilities == null) {
				this.GuildianAbilities = null;
			} else {
				this.GuildianAbilities = new GuildianAbilityBase[src.GuildianAbilities.Length];
				for (int i = 0; i < src.GuildianAbilities.Length; i++) {
					// Abilities are cloned through Clone(this), passing this model, rather than
					// shared with the source; null slots stay null.
					this.GuildianAbilities[i] = src.GuildianAbilities[i] != null ? src.GuildianAbilities[i].Clone(this) : null;
				}
			}
		}

		public override ItemModel Clone ()
		{
			// Only main data is copied, so NumEquipped, the buff results and the star points keep
			// their initial values in the clone. CopyTo gives a full copy.
			GuildianItemModel cloned = new GuildianItemModel();
			cloned.CopyMainDataFrom(this);
			return cloned;
		}

		/// <summary>
		/// Copies the main data first, then the per-instance state: equip count, buff results and
		/// star points.
		/// </summary>
		public void CopyTo(GuildianItemModel destination) {
			destination.CopyMainDataFrom(this);
			this.copyInstanceDataTo(destination);
		}
		
		private void copyInstanceDataTo(GuildianItemModel destination) {
			destination.NumEquipped = this.NumEquipped;
			destination.HitPointsBuffQueryResult = this.HitPointsBuffQueryResult;
			destination.AttackBuffQueryResult = this.AttackBuffQueryResult;
			destination.DefenseBuffQueryResult = this.DefenseBuffQueryResult;
			destination.ExploreBuffQueryResult = this.ExploreBuffQueryResult;
			// Round-tripping through ToRaw gives the destination its own StarPointsModel, so
			// upgrading one copy leaves the other unchanged.
			destination.StarPointsModel = new StarPointsModel(this.StarPointsModel.ToRaw());
		}

		public bool StatsEqual(GuildianItemModel other) {
			// Compares the stats, buff results and star points. Abilities, NumEquipped and base
			// item fields are not compared, and the StarPointsModel operator compares field
			// values.
			return this.GuildianType == other.GuildianType &&
				this.HitPoints == other.HitPoints &&
				this.HitPointsLevelScale == other.HitPointsLevelScale &&
				this.Attack == other.Attack &&
				this.AttackLevelScale == other.AttackLevelScale &&
				this.Defense == other.Defense &&
				this.DefenseLevelScale == other.DefenseLevelScale &&
				this.Exploration == other.Exploration &&
				this.ExplorationLevelScale == other.ExplorationLevelScale &&
				this.HitPointsBuffQueryResult == other.HitPointsBuffQueryResult &&
				this.AttackBuffQueryResult == other.AttackBuffQueryResult &&
				this.DefenseBuffQueryResult == other.DefenseBuffQueryResult &&
				this.ExploreBuffQueryResult == other.ExploreBuffQueryResult &&
				this.StarPointsModel == other.StarPointsModel;
		}
	}
}
