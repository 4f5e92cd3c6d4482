using System;
using UniRx;
using Ads;

namespace Platforms
{
	/// <summary>
	/// Rewarded video and offerwall ads from the ad network. Readiness streams give the current
	/// readiness on subscribe and stay open; Show... plays the ad on subscribe and gives one
	/// ShowResult when it closes.
	/// </summary>
	public class PlatformAd
	{
		public enum ShowResult
		{
			Finished,
			Skipped,
			Failed
		}

		private const string VIDEO_PLACEMENT = "rewardedVideo";
		private const string OFFERWALL_PLACEMENT = "offerwall";

		public IObservable<bool> VideoReady
		{
			get
			{
				return Readiness(VIDEO_PLACEMENT);
			}
		}

		public IObservable<bool> OfferwallReady
		{
			get
			{
				return Readiness(OFFERWALL_PLACEMENT);
			}
		}

		public IObservable<ShowResult> ShowAd()
		{
			return Show(VIDEO_PLACEMENT);
		}

		public IObservable<ShowResult> ShowOfferwall()
		{
			return Show(OFFERWALL_PLACEMENT);
		}

		private static IObservable<bool> Readiness(string placementId)
		{
			return Observable.Create<bool>(observer =>
			{
				observer.OnNext(AdService.IsReady(placementId));
				return Disposable.Empty;
			});
		}

		private static IObservable<ShowResult> Show(string placementId)
		{
			return Observable.Create<ShowResult>(observer =>
			{
				bool disposed = false;

				AdService.Show(placementId, result =>
				{
					if (disposed) return;

					observer.OnNext(ToShowResult(result));
					observer.OnCompleted();
				});

				return Disposable.Create(() => disposed = true);
			});
		}

		private static ShowResult ToShowResult(AdResult result)
		{
			switch (result)
			{
				case AdResult.Finished:
					return ShowResult.Finished;
				case AdResult.Skipped:
					return ShowResult.Skipped;
				default:
					return ShowResult.Failed;
			}
		}
	}
}
