/*
 * Shows a countdown in a text component. SetTimeRemaining sets the seconds and redraws the text,
 * and Update takes off one second each time at least one second of unscaled time has built up, so
 * the count keeps running while time scale is zero.
 */
using System;
using TMPro;
using UI.Store;
using UnityEngine;

namespace UI.Store
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TimerTextView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI timeText;

        private int timeRemainingSec;
        private float timeElapsed;
        
        public void SetTimeRemaining(int timeRemainingSec)
        {
            this.timeRemainingSec = timeRemainingSec;
            updateTimeText();
        }

        public int GetTimeRemaining()
        {
            return timeRemainingSec;
        }

        private void Update()
        {
            // Don't waste processing if there's no time to display.
            if (timeRemainingSec == 0)
            {
                return;
            }

            // Update time somewhat independently from frame rate.
            timeElapsed += Time.unscaledDeltaTime;

            if (timeElapsed < 1f)
            {
                return;
            }

            // Any time beyond one second is dropped here; for example, 1.03 s elapsed still counts
            // as a single tick.
            timeElapsed = 0;

            timeRemainingSec--;
            updateTimeText();
        }

        private void updateTimeText()
        {
            System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(timeRemainingSec);
            string time = string.Empty;

            // For example, 90061 seconds is 1 day, 1 hour, 1 minute and 1 second and shows "1 day,
            // 01:01:01"; under one day, only hh:mm:ss appears.
            if (timeSpan.Days > 1)
            {
                time = timeSpan.Days.ToString("0") + " days, ";
            }
            else if (timeSpan.Days == 1)
            {
                time = timeSpan.Days.ToString("0") + " day, ";
            }

            time += timeSpan.Hours.ToString("00") + ":" + timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");
            timeText.text = time;
        }
    }
}
