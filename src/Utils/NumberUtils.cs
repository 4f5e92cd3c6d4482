using System;
using UnityEngine;

namespace Utils
{
	public class NumberUtils
	{
		private static string[] numberNotationInitial = new string[]{"","K","M","B","T"};
		private static double sigFigRecip = 1d / 3d; 
		private static float[] randomNormalizedFloats;
		private static int randomFloatIndex = -1;

		public static float GetRandomNormalizedFloat()
		{
			// 10000 values are generated once and then cycled, so the sequence repeats after 10000
			// calls.
			if (randomNormalizedFloats == null)
			{
				randomNormalizedFloats = new float[10000];
				for (int i = 0; i < randomNormalizedFloats.Length; i++)
				{
					randomNormalizedFloats[i] = UnityEngine.Random.Range (0f, 1f);
				} 
			}

			//we use an internal iterator to reduce object allocations
			randomFloatIndex++;
			if (randomFloatIndex == randomNormalizedFloats.Length)
			{
				randomFloatIndex = 0;
			}

			return randomNormalizedFloats [randomFloatIndex];
		}

		public static string GetSuffixedStringFromNumber(double value, int digitsAfterDecimal = 2)
		{
			var num = Math.Abs(value);
			// Negative values use their magnitude for the order. Because of the +1, 999.6 gives
			// order 3, so it prints "1.00K".
			double order = Math.Floor( Math.Log(num+1,10) ); //+1 to prevent Math.Log(0) = -Inf
			// Groups of three digits. 1500000 has order 6, which gives index 2, so "1.50M".
			var _order = (int)(order * sigFigRecip);

			//if the order (10^order) is smaller than 1000 (10^3)
			//we want no suffix, so a number such as "52.href"
			//otherwise, suffix a number (such as 5.href) with K, M, B, T, AA, BB,... etc
			if (_order < 1)
			{
				// Below a thousand, the value is rounded to a whole number with no suffix.
				return value.ToString("0");
			}

			string numberFormat = "N" + digitsAfterDecimal;
			value = value * Math.Pow( 10, _order * -1 * 3);
			if (_order < numberNotationInitial.Length)
			{
				return value.ToString(numberFormat) + numberNotationInitial[_order];
			}
			else
			{
				//we just keep doubling the first part of the letter suffix
				var firstLetterOffset = _order - numberNotationInitial.Length;
				var letter = (char)('A' + firstLetterOffset);
				return value.ToString(numberFormat) + letter + letter;
			}
		}

		public static string GetSuffixedStringTime(int time)
		{
			// The argument is in seconds.
			var timeSpan = new TimeSpan(0,0,time);
			return GetSuffixedStringTime(timeSpan);
		}

		/// <summary>
		/// Returns a string produced from TimeSpan that would be suitable for a small label to display as an informative estimate, in the most compact way possible.
		/// </summary>
		/// <returns>The suffixed string time.</returns>
		/// <param name="timeSpan">Time span.</param>
		public static string GetSuffixedStringTime(TimeSpan timeSpan)
		{
			// Format output based on maximum time in days.
			if (timeSpan.Days > 0)
			{
				// In the case of days we don't want to flip to hours since e.g. 24h would be highly more precise than e.g. 1d, so we show both d and h )
				return timeSpan.Days + "d : " + timeSpan.Hours.ToString("00") + "h";
			}
			// 3725 seconds gives "1h : 02m". Days take precedence, so 90061 seconds gives "1d :
			// 01h".
			if (timeSpan.Hours > 0)
			{
				return timeSpan.Hours + "h : " + timeSpan.Minutes.ToString("00") + "m";
			}
			if (timeSpan.Minutes > 0)
			{
				return timeSpan.Minutes + "m : " + timeSpan.Seconds.ToString("00") + "s";
			}
			return timeSpan.Seconds + "s";
		}

		public static string GetCurrencyFromCents(uint cents)
		{
			var dollars = (float)cents * 0.01f;
			// Uses the current culture with an empty currency symbol, so only the amount remains.
			// 12345 cents gives "123.45" from "$123.45".
			var format = (System.Globalization.NumberFormatInfo)System.Globalization.NumberFormatInfo.CurrentInfo.Clone();
			format.CurrencySymbol = "";
			var toStringed = dollars.ToString("C", format);
			return toStringed.Trim();
		}
	}
}
