/*
 * Holds the currency codes, a lookup table from code to CurrencyData, and the gold price curve for
 * buying star points.
 */
using System;
using System.Collections.Generic;

namespace Currency
{
	public class CurrencyConstants
	{
		public const string GEMS_CURRENCY_CODE = "GM";
		public const string XP_CURRENCY_CODE = "XP";
		public const string REAL_MONEY_CURRENCY_CODE = "RM";
		public const string GOLD_CURRENCY_CODE = "GC";
		public const string STARPOINTS_CURRENCY_CODE = "SP";
		public const string STARPOINTS_PURCHASE_LEVEL_CURRENCY_CODE = "SL";
		public const string KREDS_CURRENCY_CODE = "KR";

		private const int MAX_EXPONENTIAL_GOLD_FOR_STAR_POINT_LEVEL = 14;

		/// <summary>
		/// Every code constant except SL has an entry here. The two bool arguments are
		/// integer-based, then income currency.
		/// </summary>
		private static readonly Dictionary<string, CurrencyData> CURRENCY_CODE_TO_DATA = new Dictionary<string, CurrencyData>()
		{
			{ GEMS_CURRENCY_CODE, new CurrencyData(GEMS_CURRENCY_CODE, "Gems", "GemsCurrency", true, false) },
			{ XP_CURRENCY_CODE, new CurrencyData(XP_CURRENCY_CODE, "XP Boost", "Experience", true, false) },
			{ REAL_MONEY_CURRENCY_CODE, new CurrencyData(REAL_MONEY_CURRENCY_CODE, "Real Money", "BundleCurrency", false, true) },
			{ GOLD_CURRENCY_CODE, new CurrencyData(GOLD_CURRENCY_CODE, "Gold", "GoldCurrency", true, false) },
			{ STARPOINTS_CURRENCY_CODE, new CurrencyData(STARPOINTS_CURRENCY_CODE, "Star Points", "StarPointsCurrency", true, false) },
			{ KREDS_CURRENCY_CODE, new CurrencyData(KREDS_CURRENCY_CODE, "Kreds", "KredsCurrency", true, true) }
        };

		public static CurrencyData GetCurrencyDataByCode(string currencyCode)
		{
			// The dictionary indexer throws KeyNotFoundException for any code that is not in the
			// table.
			return CURRENCY_CODE_TO_DATA[currencyCode];
		}

		public static CurrencyData GetFirstNonZeroCurrencyDataFromCollection(Dictionary<string, uint> collection)
		{
			// Returns the first entry, in the dictionary's enumeration order, with a positive
			// amount. Returns null when all amounts are zero or the collection is empty.
			foreach (KeyValuePair<string, uint> kvp in collection)
			{
				if (kvp.Value > 0)
				{
					return GetCurrencyDataByCode(kvp.Key);
				}
			}

			return null;
		}

		public static double GetGoldCostForNextStarPoint (int currentPurchasedStarPointsLevel)
		{
			// Below level 14 the cost is 100 × 10^(level+1), so level 0 costs 1000 and level 13
			// costs 1e16. From level 14 on it grows linearly: level 14 costs 2e16 and level 15
			// costs 3e16.
			if (currentPurchasedStarPointsLevel < MAX_EXPONENTIAL_GOLD_FOR_STAR_POINT_LEVEL) 
			{
				return 100 * Math.Pow(10, currentPurchasedStarPointsLevel + 1);
			}
			else 
			{
				return 100 * Math.Pow (10, MAX_EXPONENTIAL_GOLD_FOR_STAR_POINT_LEVEL) * 
					(currentPurchasedStarPointsLevel - MAX_EXPONENTIAL_GOLD_FOR_STAR_POINT_LEVEL + 2);
			}
		}

	}
}
