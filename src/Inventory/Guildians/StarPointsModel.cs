/*
 * Tracks star points spent on four guildian stats and converts each total into an upgrade count.
 * Upgrade n of a stat costs n points, so a stat with k upgrades holds 1+2+...+k points. Every
 * points setter recomputes the upgrade count through updateStatPointsSpent, which drops any
 * remainder that does not buy a full upgrade. UpgradeStat and DowngradeStat move one step along
 * that scale, and ToRaw and the string constructor save and restore the four point totals. The
 * total upgrade count sets the ascension state used by GuildianItemModel.
 */
using UnityEngine;
using System;

namespace Inventory.Guildians {
	public class StarPointsModel {
		/// <summary>
		/// Caps upgrades per stat in getNumUpgradesFromPointsSpent and is the total reported in the
		/// ascension warning. Twenty upgrades of one stat cost 210 points.
		/// </summary>
		public const int MAX_TOTAL_UPGRADES = 20;

		private int numHPUpgrades;
		private int numHPPointsSpent;
		private int numAttackUpgrades;
		private int numAttackPointsSpent;
		private int numDefenseUpgrades;
		private int numDefensePointsSpent;
		private int numAdventureUpgrades;
		private int numAdventurePointsSpent;
		
		public StarPointsModel() {

		}

		public StarPointsModel(string rawData) {
			// Null or empty data leaves every stat at zero points and zero upgrades.
			if (string.IsNullOrEmpty(rawData)) return;

			string[] split = rawData.Trim().Split(',');
			// The value count must equal the number of GuildianStat names. Values are read in the
			// order HP, attack, defense, adventure, matching ToRaw.
			if (split == null || split.Length != Enum.GetNames(typeof(GuildianStat)).Length) {
				throw new Exception("Invalid raw data for StarPointsModel.");
			}

			// Assigning through the setters also derives each upgrade count from the stored
			// points.
			this.NumHPPointsSpent = Int32.Parse(split[0]);
			this.NumAttackPointsSpent = Int32.Parse(split[1]);
			this.NumDefensePointsSpent = Int32.Parse(split[2]);
			this.NumAdventurePointsSpent = Int32.Parse(split[3]);
		}

		public int NumHPUpgrades {
			get {
				return this.numHPUpgrades;
			}
		}

		public int NumHPPointsSpent {
			get {
				return this.numHPPointsSpent;
			}
			set {
				this.updateStatPointsSpent(value, ref this.numHPPointsSpent, ref this.numHPUpgrades);
			}
		}

		public int NumAttackUpgrades {
			get {
				return this.numAttackUpgrades;
			}
		}
		
		public int NumAttackPointsSpent {
			get {
				return this.numAttackPointsSpent;
			}
			set {
				this.updateStatPointsSpent(value, ref this.numAttackPointsSpent, ref this.numAttackUpgrades);
			}
		}

		public int NumDefenseUpgrades {
			get {
				return this.numDefenseUpgrades;
			}
		}
		
		public int NumDefensePointsSpent {
			get {
				return this.numDefensePointsSpent;
			}
			set {
				this.updateStatPointsSpent(value, ref this.numDefensePointsSpent, ref this.numDefenseUpgrades);
			}
		}

		public int NumAdventureUpgrades {
			get {
				return this.numAdventureUpgrades;
			}
		}
		
		public int NumAdventurePointsSpent {
			get {
				return this.numAdventurePointsSpent;
			}
			set {
				this.updateStatPointsSpent(value, ref this.numAdventurePointsSpent, ref this.numAdventureUpgrades);
			}
		}

		public string ToRaw () {
			return this.NumHPPointsSpent + "," + this.NumAttackPointsSpent + "," + this.NumDefensePointsSpent + "," + this.NumAdventurePointsSpent; 
		}

		/// <summary>
		/// Upgrades the specified guildian stat.
		/// </summary>
		/// <returns>The number of points spent to upgrade</returns>
		/// <param name="guildianStat">Guildian stat.</param>
		public int UpgradeStat (GuildianStat guildianStat) {
			// The next upgrade costs the current count plus one. For example, with 2 attack
			// upgrades (3 points), attack rises by 3 to 6 points, which is 3 upgrades.
			int numPointsNextUpgrade = this.GetNumUpgradesForStat(guildianStat) + 1;
			switch (guildianStat) {
			case GuildianStat.MaxHealth:
				this.NumHPPointsSpent += numPointsNextUpgrade;
				break;
			case GuildianStat.Attack:
				this.NumAttackPointsSpent += numPointsNextUpgrade;
				break;
			case GuildianStat.Defense:
				this.NumDefensePointsSpent += numPointsNextUpgrade;
				break;
			case GuildianStat.Adventure:
				this.NumAdventurePointsSpent += numPointsNextUpgrade;
				break;
			}
			return numPointsNextUpgrade;
		}

		/// <summary>
		/// Same cost rule as UpgradeStat, for callers that already hold the current upgrade level.
		/// </summary>
		public int GetPointsForNextUpgrade (int currentUpgradeLevel) {
			return currentUpgradeLevel + 1;
		}

		/// <summary>
		/// Downgrades the specified guildian stat.
		/// </summary>
		/// <returns>The number of points refunded.</returns>
		/// <param name="guildianStat">Guildian stat.</param>
		public int DowngradeStat (GuildianStat guildianStat) {
			// The refund equals the current upgrade count, which is what the last upgrade cost.
			// For example, 3 upgrades (6 points) drop by 3 to 3 points, which is 2 upgrades. At 0
			// upgrades the refund is 0 and nothing changes.
			int numPointsRefunded = this.GetNumUpgradesForStat(guildianStat);
			switch (guildianStat) {
			case GuildianStat.MaxHealth:
				this.NumHPPointsSpent -= numPointsRefunded;
				break;
			case GuildianStat.Attack:
				this.NumAttackPointsSpent -= numPointsRefunded;
				break;
			case GuildianStat.Defense:
				this.NumDefensePointsSpent -= numPointsRefunded;
				break;
			case GuildianStat.Adventure:
				this.NumAdventurePointsSpent -= numPointsRefunded;
				break;
			}
			return numPointsRefunded;
		}

		public int GetNumUpgradesForStat (GuildianStat guildianStat) {
			switch (guildianStat) {
			case GuildianStat.MaxHealth:
				return this.numHPUpgrades;
			case GuildianStat.Attack:
				return this.numAttackUpgrades;
			case GuildianStat.Defense:
				return this.numDefenseUpgrades;
			case GuildianStat.Adventure:
				return this.numAdventureUpgrades;
			}
			// A stat outside the four handled cases reports 0.
			return 0;
		}

		public int GetNumStarPointsSpentForStat (GuildianStat guildianStat) {
			switch (guildianStat) {
			case GuildianStat.MaxHealth:
				return this.numHPPointsSpent;
			case GuildianStat.Attack:
				return this.numAttackPointsSpent;
			case GuildianStat.Defense:
				return this.numDefensePointsSpent;
			case GuildianStat.Adventure:
				return this.numAdventurePointsSpent;
			}
			return 0;
		}

		public int GetTotalNumUpgrades () {
			return this.numHPUpgrades + this.numAttackUpgrades + this.numDefenseUpgrades + this.numAdventureUpgrades;
		}

		public int GetTotalNumStarPointsSpent () {
			return this.numHPPointsSpent + this.numAttackPointsSpent + this.numDefensePointsSpent + this.numAdventurePointsSpent;
		}

		public int GetZeroBasedAscensionState () {
			int ascensionState = this.GetTotalNumUpgrades() / 5; //There are 20 upgrades in total, so the first "ascension state" will be at 5 upgrades
			// The total can exceed 20 because each stat allows up to 20 upgrades, so states above
			// 4 are clamped with a warning. For example, 12 total upgrades give state 2 and 27
			// give 4.
			if (ascensionState > 4) {
				Debug.LogWarning("Max Upgrades towards ascension is " + MAX_TOTAL_UPGRADES + " user has " + this.GetTotalNumUpgrades());
				ascensionState = 4;
			}

			return ascensionState;
		}

		private void updateStatPointsSpent(int newValue, ref int numPointsSpent, ref int numUpgrades) {
			// An unchanged value returns early, so re-assigning the same total never logs a
			// warning.
			if (newValue == numPointsSpent) return;

			//check clears out everything
			if (newValue == 0) {
				numPointsSpent = 0;
				numUpgrades = 0;
				return;
			}

			int leftOverPoints;
			int numUpgradesFromValue = this.getNumUpgradesFromPointsSpent(newValue, out leftOverPoints);

			// A value that leaves the upgrade count unchanged or has spare points is logged but
			// still applied, rounded down to the last full upgrade. Example: 7 points buys 1+2+3
			// with 1 left over, so 6 points and 3 upgrades are stored. A negative value stores 0
			// points and 0 upgrades.
			bool invalidValue = numUpgradesFromValue == numUpgrades || leftOverPoints > 0;
			if (invalidValue) {
				Debug.LogWarning("Invalid amount specified (" + newValue + "). Check if altering value will result in a valid upgrade/downgrade before assigning.");
			}
			

			numPointsSpent = newValue - leftOverPoints;
			numUpgrades = numUpgradesFromValue;
		}

		private int getNumUpgradesFromPointsSpent (int numPointsSpent, out int numLeftoverPoints) {
			int currentPointsLeft = numPointsSpent; //points to reduce
			int numUpgrades = 0;
			// Spends 1, 2, 3 and so on, up to 20 upgrades. Anything remaining comes back as
			// leftover, including points beyond 210 or a negative input.
			for (int i = 1; i <= MAX_TOTAL_UPGRADES; i++) {
				if (currentPointsLeft >= i) {
					numUpgrades ++;
					currentPointsLeft -= i;
				} else {
					break;
				}
			}
			numLeftoverPoints = currentPointsLeft;
			return numUpgrades;
		}

		public override bool Equals (object obj)
		{
			// Delegates to the == operator, which compares all eight counters.
			return obj is StarPointsModel && this == (StarPointsModel)obj;
		}
		
		public override int GetHashCode ()
		{
			// XOR of all eight counters, consistent with == because models with equal fields get
			// equal hashes.
			return this.numHPPointsSpent.GetHashCode() ^ this.numHPUpgrades.GetHashCode() ^
				this.numAttackPointsSpent.GetHashCode() ^ this.numAttackUpgrades.GetHashCode() ^
				this.numDefensePointsSpent.GetHashCode() ^ this.numDefenseUpgrades.GetHashCode() ^
				this.numAdventurePointsSpent.GetHashCode() ^ this.numAdventureUpgrades.GetHashCode(); 
		}

		/// <summary>
		/// Compares field values; a null operand equals only another null, and Equals depends
		/// on this.
		/// </summary>
		public static bool operator == (StarPointsModel x, StarPointsModel y)
		{
			if (object.ReferenceEquals(x, y)) return true;
			if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null)) return false;
			return x.numHPPointsSpent == y.numHPPointsSpent &&
				x.numHPUpgrades == y.numHPUpgrades &&
				x.numAttackPointsSpent == y.numAttackPointsSpent &&
				x.numAttackUpgrades == y.numAttackUpgrades &&
				x.numDefensePointsSpent == y.numDefensePointsSpent &&
				x.numDefenseUpgrades == y.numDefenseUpgrades &&
				x.numAdventurePointsSpent == y.numAdventurePointsSpent &&
				x.numAdventureUpgrades == y.numAdventureUpgrades;
		}
		
		public static bool operator != (StarPointsModel x, StarPointsModel y)
		{
			return !(x == y);
		}
	}
}
