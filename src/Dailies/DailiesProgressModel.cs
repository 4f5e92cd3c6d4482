/*
 * Holds a list of calendar progress entries and converts it to and from a single string. Each
 * entry uses CalendarProgressModel's comma format, and entries are joined by colons.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Dailies
{
	public class DailiesProgressModel
	{
		public List<CalendarProgressModel> CalendarProgressModels = new List<CalendarProgressModel>();

		public CalendarProgressModel GetCurrentMonthlyCalendarProgressModel()
		{
			for (int i = 0; i < CalendarProgressModels.Count; i++)
			{
				// Returns the first entry in list order with a non-negative calendar ID, or null
				// if there is none.
				if (CalendarProgressModels[i].IsMonthlyCalendarProgress())
				{
					return CalendarProgressModels[i];
				}
			}

			return null;
		}

		public DailiesProgressModel Clone()
		{
			DailiesProgressModel model = new DailiesProgressModel();
			// Each entry is cloned, so changes to the copy do not touch this model's entries.
			model.CalendarProgressModels = new List<CalendarProgressModel>();
			for (int i = 0; i < CalendarProgressModels.Count; i++)
			{
				model.CalendarProgressModels.Add(CalendarProgressModels[i].Clone());
			}
			return model;
		}

		public string ToRaw()
		{
			StringBuilder returnString = new StringBuilder();

			for(int i = 0; i < CalendarProgressModels.Count; i++)
			{
				returnString.Append(CalendarProgressModels[i].ToRaw());
				if (i < CalendarProgressModels.Count - 1)
				{
					returnString.Append(":");
				}
			}

			return returnString.ToString();
		}

		public static DailiesProgressModel FromRaw(string raw)
		{
			DailiesProgressModel model = new DailiesProgressModel();
			// A null or empty string yields a model with no entries rather than one unparsable
			// entry.
			if (!string.IsNullOrEmpty(raw))
			{
				string[] tokens = raw.Trim().Split(':');
				for (int i = 0; i < tokens.Length; i++)
				{
					model.CalendarProgressModels.Add(CalendarProgressModel.FromRaw(tokens[i]));
				}
			}

			return model;
		}
	}
}
