/*
 * Supplies the current UTC time from PlayFab while limiting server calls. After one successful
 * GetTime, requests within the next five minutes are answered locally by adding the Stopwatch's
 * elapsed time to the last server time. Results and errors arrive through events: at once for a
 * local estimate, or after the server call returns.
 */
using PlayFab.ClientModels;
using Net.Connection;
using System;

using System.Diagnostics;

namespace Net.Services.Title
{
    public class PlayFabTimeService
    {
        private const long MAX_ELAPSED_MILLISECONDS_PER_TIMESTAMP = 5 * 60 * 1000;//every five minutes

        public event Action<DateTime> TimestampReceived;
        public event Action<string> TimestampError;

        private DateTime lastSavedTimestamp;
        private Stopwatch stopwatch;

        public PlayFabTimeService()
        {
            
        }

        public void GetTimestamp()
        {
            // The stopwatch is null until the first server reply, so the first call always goes to
            // the server. For example, a server time of 12:00:00 with 90,000 ms elapsed yields
            // 12:01:30.
            if(stopwatch != null && stopwatch.ElapsedMilliseconds < MAX_ELAPSED_MILLISECONDS_PER_TIMESTAMP)
            {
                DateTime trackedTimestamp = lastSavedTimestamp.AddMilliseconds(stopwatch.ElapsedMilliseconds);

                if(TimestampReceived != null)
                {
                    TimestampReceived(trackedTimestamp);
                }
                return;
            }

            GetTimeRequest request = new GetTimeRequest();
            PlayFab.PlayFabClientAPI.GetTime(request, onTitleDataReceived, onTitleDataFailed);
        }

        private void onTitleDataReceived(GetTimeResult getTimeResult)
        {
            if(stopwatch == null)
            {
                stopwatch = new Stopwatch();
            }
            lastSavedTimestamp = getTimeResult.Time;//UTC
            // Reset then Start measures from this server time, so a local estimate is never more
            // than five minutes of timing past a real server value.
            stopwatch.Reset();
            stopwatch.Start();

            if (TimestampReceived != null)
            {
                TimestampReceived(lastSavedTimestamp);
            }
        }
        private void onTitleDataFailed(PlayFab.PlayFabError playFabError)
        {
            if(TimestampError != null)
            {
                // Failure leaves any existing stopwatch running past its window, so the next
                // GetTimestamp tries the server again.
                TimestampError(playFabError.ErrorMessage);
            }
        }
    }
}
