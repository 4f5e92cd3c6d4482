/*
 * Parses reward calendars from a string and finds them by ID. IDs of zero or more are monthly
 * calendars and negative IDs are not.
 */
using System;
using UnityEngine;

namespace Dailies
{
	public class DailyRewardCalendarModel
	{
		public int ID;
		public string[] RewardBundleIDs;

		public bool IsMonthlyCalendar()
		{
			return ID >= 0;
		}

		public static DailyRewardCalendarModel GetCalendarByID(int calendarID, DailyRewardCalendarModel[] calendars)
		{
			for (int i = 0; i < calendars.Length; i++)
			{
				if (calendars[i].ID == calendarID)
				{
					return calendars[i];
				}
			}

			// An unknown ID throws instead of returning null.
			throw new System.Exception("Couldn't find calendar with ID: " + calendarID);
		}

		public static DailyRewardCalendarModel[] FromRaw (string rawCalendarString)
		{
			// The format is ID:bundle,bundle;ID:bundle. For example, 0:a,b;1:c gives calendar 0
			// with bundles a and b, and calendar 1 with bundle c.
			string[] calendarDatas = rawCalendarString.Trim().Split(';');
			DailyRewardCalendarModel[] calendarModels = new DailyRewardCalendarModel[calendarDatas.Length];

			for (int i = 0; i < calendarModels.Length; i++)
			{
				DailyRewardCalendarModel calendarModel = new DailyRewardCalendarModel();
				calendarModels[i] = calendarModel;

				string[] calendarTokens = calendarDatas[i].Split(':');
				calendarModel.ID = int.Parse(calendarTokens[0]);
				calendarModel.RewardBundleIDs = calendarTokens[1].Split(',');
			}

			// Sorting by ascending ID is what GetFirstMonthlyCalendar and GetNextMonthlyCalendar
			// rely on to find the lowest or the next ID.
			Array.Sort(calendarModels, delegate(DailyRewardCalendarModel cal1, DailyRewardCalendarModel cal2)
			{
				return cal1.ID.CompareTo(cal2.ID);
			});

			return calendarModels;
		}

		public static DailyRewardCalendarModel GetFirstMonthlyCalendar(DailyRewardCalendarModel[] calendars)
		{
			for (int i = 0; i < calendars.Length; i++)
			{
				if (calendars[i].IsMonthlyCalendar())
				{
					return calendars[i];
				}
			}

			return null;
		}

		public static DailyRewardCalendarModel GetNextMonthlyCalendar(int currentMonthlyCalendarID, DailyRewardCalendarModel[] calendars)
		{
			if (currentMonthlyCalendarID < 0)
			{
				Debug.LogWarning("Attempting to get a monthly calendar based on an EVENT calendar ID.");
			}
			DailyRewardCalendarModel firstCalendar = null;
			for (int i = 0; i < calendars.Length; i++)
			{
				// The first monthly calendar is remembered as the wrap-around result. With monthly
				// IDs 0, 1 and 2 and a current ID of 1, the loop returns 2. With a current ID of 2
				// it falls through and returns 0.
				if (firstCalendar == null && calendars[i].IsMonthlyCalendar())
				{
					firstCalendar = calendars[i];
				}
				else if (calendars[i].IsMonthlyCalendar() && calendars[i].ID > currentMonthlyCalendarID)
				{
					return calendars[i];
				}
			}

			if (firstCalendar == null)
			{
				Debug.LogError("Coudln't find a monthly calendar.");
			}
			return firstCalendar;
		}
	}
}
