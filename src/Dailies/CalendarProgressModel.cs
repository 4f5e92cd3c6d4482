/*
 * Tracks a player's position in one reward calendar and serializes it as a comma-separated string.
 */
using System;

namespace Dailies
{
	public class CalendarProgressModel
	{
		public int CalendarID;
		public int Day_OneBased;
		public DateTime LastRewardClaimTime;

		public bool IsMonthlyCalendarProgress()
		{
			return CalendarID >= 0;
		}

		public bool IsValidClaimTime(DateTime dateTimeNow)
		{
			// Compares the calendar date only, so any other day, earlier or later, allows a claim,
			// while a second claim on the same day does not.
			if (dateTimeNow.Year != LastRewardClaimTime.Year || dateTimeNow.Month != LastRewardClaimTime.Month || dateTimeNow.Day != LastRewardClaimTime.Day )
			{
				return true;
			}

			return false;
		}

		public CalendarProgressModel Clone()
		{
			CalendarProgressModel model = new CalendarProgressModel();
			model.CalendarID = this.CalendarID;
			model.Day_OneBased = this.Day_OneBased;
			model.LastRewardClaimTime = this.LastRewardClaimTime;
			return model;
		}

		public string ToRaw()
		{
			// The date is written in the current culture's short format and FromRaw parses it with
			// that culture, so the time of day is dropped.
			return CalendarID + "," + Day_OneBased + "," + LastRewardClaimTime.ToShortDateString();
		}

		public static CalendarProgressModel FromRaw(string raw)
		{
			string[] tokens = raw.Trim().Split(',');

			CalendarProgressModel model = new CalendarProgressModel();
			model.CalendarID = int.Parse(tokens[0]);
			model.Day_OneBased = int.Parse(tokens[1]);
			model.LastRewardClaimTime = Convert.ToDateTime(tokens[2]);

			return model;
		}
	}
}
