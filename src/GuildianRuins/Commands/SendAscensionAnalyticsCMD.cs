/*
 * Sends one-time analytics for Guildian star-point spending and ascension changes. A PlayerPrefs
 * key named after each event label stops that event from being sent again on this device.
 */
using System;
using UnityEngine;
using GuildQuestAnalytics;
using DIFramework;
namespace GuildianRuins.Commands
{
	public class SendAscensionAnalyticsCMD
	{
		private int newAscentionState;
		private int oldAscentionState;
		private AnalyticsController analyticsController;
		public SendAscensionAnalyticsCMD(int newAscentionState, int oldAscentionState)
		{
			this.newAscentionState = newAscentionState;
			this.oldAscentionState = oldAscentionState;
			analyticsController = AppContext.Container.GetRegisteredInstance<AnalyticsController>();

		}

		public void Execute()
		{
			// The first run always sends the star-point event, whatever the states are.
			if(!PlayerPrefs.HasKey(AnalyticsController.LABEL_SPENT_STAR_POINTS))
			{
				AnalyticEvent message = new AnalyticEvent(AnalyticsController.LABEL_SPENT_STAR_POINTS);
				analyticsController.SendMessage(message);
				PlayerPrefs.SetInt(AnalyticsController.LABEL_SPENT_STAR_POINTS, 1);
			}
			if(!PlayerPrefs.HasKey(AnalyticsController.LABEL_ASCENDED_GUILDIAN))
			{
				// Only a new state of 4 counts as ascended; a move from 3 to 4 sends the event,
				// and a move from 2 to 3 does not.
				if(newAscentionState == 4)
				{
					AnalyticEvent message = new AnalyticEvent(AnalyticsController.LABEL_ASCENDED_GUILDIAN);
					analyticsController.SendMessage(message);
					PlayerPrefs.SetInt(AnalyticsController.LABEL_ASCENDED_GUILDIAN, 1);
				}
			}
			if(!PlayerPrefs.HasKey(AnalyticsController.LABEL_DECEND_GUILDIAN))
			{
				// A descent is sent only when leaving state 4 for any other state, for example 4
				// to 3.
				if(oldAscentionState == 4 && newAscentionState != 4)
				{
					AnalyticEvent message = new AnalyticEvent(AnalyticsController.LABEL_DECEND_GUILDIAN);
					analyticsController.SendMessage(message);
					PlayerPrefs.SetInt(AnalyticsController.LABEL_DECEND_GUILDIAN, 1);
				}
			}
		}

	}
}
