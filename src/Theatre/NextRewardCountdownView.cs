/*
 * Shows a countdown to the next showing, starting from the TimeSpan given to SetNextShowingTime
 * and refreshing the localized text about once per second. It uses unscaled time, so the count
 * keeps running when game time is paused or slowed. The text stays hidden from Awake until a time
 * is set.
 */
using System;
using Localization;
using UnityEngine;

namespace Theatre
{
	public class NextRewardCountdownView : MonoBehaviour
	{
		[SerializeField] private LocalizedTextBase nextShowingLocalizedText;

		private const float UPDATE_FREQ_SEC = 1.0f;
		private const string TIME_FORMAT = "{0}h : {1}m : {2}s";

		private TimeSpan timespan;
		private float updateTimeElapsedSec;
		private float countDownTimeElapsedSec;

		private void Awake()
		{
			nextShowingLocalizedText.gameObject.SetActive(false);
		}

		public void SetNextShowingTime(TimeSpan timespan)
		{
			this.timespan = timespan;
			updateTimeElapsedSec = 0.0f;
			countDownTimeElapsedSec = 0.0f;
			
			nextShowingLocalizedText.gameObject.SetActive(true);
			// Clears the replacement, so the text is blank until the first one-second tick fills
			// it in.
			nextShowingLocalizedText.UpdateSingleReplacement(string.Empty);
		}

		private void Update()
		{
			if (!gameObject.activeSelf)
			{
				return;
			}
			
			// The full elapsed time since SetNextShowingTime is kept apart from the refresh
			// accumulator, so the countdown stays exact even though the text only changes once a
			// second.
			float deltaTime = Time.unscaledDeltaTime;
			countDownTimeElapsedSec += deltaTime;
			
			updateTimeElapsedSec += deltaTime;

			if (updateTimeElapsedSec < UPDATE_FREQ_SEC)
			{
				return;
			}

			// Subtracts one second instead of resetting to zero, so the leftover fraction carries
			// over and refreshes average one per second. For example, 1.2 s becomes 0.2 s.
			updateTimeElapsedSec--;
			
			TimeSpan countdown = timespan.Subtract(TimeSpan.FromSeconds(countDownTimeElapsedSec));
			
			string countdownText = string.Format(TIME_FORMAT, countdown.Hours, countdown.Minutes, countdown.Seconds);
			
			nextShowingLocalizedText.UpdateSingleReplacement(countdownText);
		}
	}
}
