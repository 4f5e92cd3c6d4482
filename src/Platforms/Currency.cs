/*
 * Defines the short codes used for currencies and a fixed table telling whether each code is real
 * money, which GetCurrencyDataByCode looks codes up in.
 */
using System;
using System.Collections.Generic;

namespace Platforms
{
    /// <summary>
    /// Pairs a currency code with its real-money flag; being a struct, it is copied on each return
    /// from the lookup.
    /// </summary>
    public struct PlatformCurrencyData
    {
        public string CurrencyCode;
        public bool IsRealMoney;

        public PlatformCurrencyData(string currencyCode, bool isRealMoey)
        {
            CurrencyCode = currencyCode;
            IsRealMoney = isRealMoey;
        }
    }

    public static class Currency
    {
        public const string RealMoney = "RM";

        //Soft Currencies (some optional)
        public const string Kreds = "KR";
        public const string Gold = "GC";

        //Hard Currencies - real money currencies to purchase with
        public const string Gems = "GM";

        //XP and Star Points
        public const string StarPointsPurchaseLevel = "SL";
        public const string StarPoints = "SP";
        public const string XP = "XP";

        public const string DefaultVirtualCurrency = Gold;

        // These codes come from PlayFab's title settings menu where you attach them to IAPs
        private static readonly Dictionary<string, PlatformCurrencyData> currencyCodeToData = new Dictionary<string, PlatformCurrencyData>()
        {
            {Kreds, new PlatformCurrencyData(Kreds, true)},
            {RealMoney, new PlatformCurrencyData(RealMoney, true)},
            {Gold, new PlatformCurrencyData(Gold, false)},
            {Gems, new PlatformCurrencyData(Gems, false)},
            {StarPointsPurchaseLevel, new PlatformCurrencyData(StarPointsPurchaseLevel, false)},
            {StarPoints, new PlatformCurrencyData(StarPoints, false)},
            {XP, new PlatformCurrencyData(XP, false)}
        };

        /// <summary>
        /// Only the seven codes in the table resolve: any other string throws KeyNotFoundException
        /// and null throws ArgumentNullException. Of the seven, only Kreds and RealMoney report
        /// IsRealMoney as true.
        /// </summary>
        public static PlatformCurrencyData GetCurrencyDataByCode(string currencyCode)
        {
            return currencyCodeToData[currencyCode];
        }
    }
}
