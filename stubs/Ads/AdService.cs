// Stand-in for the ad network's SDK (rewarded video and offerwall placements). Nothing is shown:
// while the network has ads to serve (HasFill), every placement is ready and showing one answers
// Finished on the next engine frame, as if the player had watched it to the end; without ads no
// placement is ready and showing one answers Failed. The environment variable ADS_NO_FILL=1
// starts the network without ads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ads
{
	public enum AdResult
	{
		Finished,
		Skipped,
		Failed
	}

	public static class AdService
	{
		private static readonly List<Action<AdResult>> showing = new List<Action<AdResult>>();

		/// <summary>Stand-in only: whether the network has ads to serve (tests may set it).</summary>
		public static bool HasFill = NoFillByEnvironment() == false;

		static AdService()
		{
			Engine.Tick += Close;
			Engine.Resetting += () =>
			{
				showing.Clear();
				HasFill = NoFillByEnvironment() == false;
			};
		}

		private static bool NoFillByEnvironment()
		{
			return Environment.GetEnvironmentVariable("ADS_NO_FILL") == "1";
		}

		public static bool IsReady(string placementId)
		{
			return HasFill;
		}

		/// <summary>Shows the placement's ad; onClosed gets the result when it closes.</summary>
		public static void Show(string placementId, Action<AdResult> onClosed)
		{
			showing.Add(onClosed);
		}

		private static void Close()
		{
			if (showing.Count == 0)
			{
				return;
			}

			List<Action<AdResult>> closed = new List<Action<AdResult>>(showing);
			showing.Clear();

			for (int i = 0; i < closed.Count; i++)
			{
				closed[i](HasFill ? AdResult.Finished : AdResult.Failed);
			}
		}
	}
}
