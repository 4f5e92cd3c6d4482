// Stand-in for the ad network's SDK (rewarded video and offerwall placements). Nothing is shown:
// every placement is always ready, and showing one answers Finished on the next engine frame, as
// if the player had watched it to the end.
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

		static AdService()
		{
			Engine.Tick += Close;
			Engine.Resetting += showing.Clear;
		}

		public static bool IsReady(string placementId)
		{
			return true;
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
				closed[i](AdResult.Finished);
			}
		}
	}
}
