/*
 * Holds the player's ad-watch state: a gem-cost multiplier, the time that multiplier resets, the
 * next time an ad may be shown, and reward IDs. ToString and FromRaw round-trip this state through
 * one "||"-joined string. TryResetRewardsAndCostMultiplier puts the multiplier back to 1 once its
 * cooldown date has passed and starts a new six-hour period.
 */
using System;

namespace Player
{
	public class AdWatchDataModel
	{
		public const int BASE_GEMS_COST = 10;
		public static readonly TimeSpan COST_RESET_PERIOD = TimeSpan.FromHours(6);
		public static readonly TimeSpan NEXT_SHOWING_DELAY = TimeSpan.FromMinutes(5);

		private const string SEPARATOR = "||";
		private const char REWARD_IDS_SEPARATOR = ',';

		public int GemsCostMultiplier;
		public bool IsAdContentAvailable = true;
		public DateTime MultiplierCoolDownCompletionDate;
		public DateTime NextShowingDate;
		public string[] RewardIDs;

		public AdWatchDataModel(int gemsCostMultipler, DateTime multCoolDownCompletionDate, DateTime nextShowingDate, string[] rewardIDs)
		{
			// A zero or negative multiplier becomes 1, so a constructed model never yields a zero
			// or negative gem cost from it.
			this.GemsCostMultiplier = gemsCostMultipler > 0 ? gemsCostMultipler : 1;
			this.MultiplierCoolDownCompletionDate = multCoolDownCompletionDate;
			this.NextShowingDate = nextShowingDate;
			this.RewardIDs = rewardIDs;
		}

		public bool IsAdWatchSupported
		{
			get { return true; }
		}

		public void TryResetRewardsAndCostMultiplier()
		{
			// Reset the multiplier if cool down is completed
			if(this.MultiplierCoolDownCompletionDate <= DateTime.UtcNow)
			{
				this.GemsCostMultiplier = 1;
				this.RewardIDs = null;
				this.MultiplierCoolDownCompletionDate = DateTime.UtcNow + COST_RESET_PERIOD;
			}
		}
		
		public bool UsingGemCosts()
		{
			// IsAdWatchSupported is fixed at true, so gems are charged only when
			// IsAdContentAvailable is false.
			return IsAdWatchSupported == false || IsAdContentAvailable == false;
		}

		public int GetGemsCost()
		{
			if(UsingGemCosts() == false)
				return 0;
			
			// Example: a multiplier of 3 gives 3 * 10 = 30 gems.
			return this.GemsCostMultiplier * BASE_GEMS_COST;
		}

		public TimeSpan GetCostResetTimeRemaining()
		{
			// This goes negative once the completion date has passed.
			return this.MultiplierCoolDownCompletionDate.Subtract(DateTime.UtcNow);
		}

		public override string ToString()
		{
			// A null RewardIDs joins as an empty fourth field, which FromRaw reads back as null.
			// Dates are written and parsed using the current culture's format.
			string[] rawData =
			{
				this.GemsCostMultiplier.ToString(),
				this.MultiplierCoolDownCompletionDate.ToString(),
				this.NextShowingDate.ToString(),
				this.RewardIDs != null ? string.Join(REWARD_IDS_SEPARATOR.ToString(), this.RewardIDs) : null,
			};

			return string.Join(SEPARATOR, rawData);
		}

		public static AdWatchDataModel FromRaw(string raw)
		{
			if(string.IsNullOrEmpty(raw))
				return new AdWatchDataModel(1, DateTime.UtcNow, DateTime.UtcNow, null);

			string[] rawData = raw.Split(new string[] { SEPARATOR }, StringSplitOptions.None);

			// Expects at least four fields. Empty date fields fall back to the current UTC time.
			int multiplier = int.Parse(rawData[0]);
			DateTime multCoolDownCompletionDate = string.IsNullOrEmpty(rawData[1]) ? DateTime.UtcNow : DateTime.Parse(rawData[1]);
			DateTime nextShowingDate = string.IsNullOrEmpty(rawData[2]) ? DateTime.UtcNow : DateTime.Parse(rawData[2]);
			string[] rewardIDs = string.IsNullOrEmpty(rawData[3]) ? null : rawData[3].Split(REWARD_IDS_SEPARATOR);

			return new AdWatchDataModel(multiplier, multCoolDownCompletionDate, nextShowingDate, rewardIDs);
		}
	}
}
