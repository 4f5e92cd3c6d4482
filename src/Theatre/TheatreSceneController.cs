/*
 * Drives the theatre reward flow. Opening the view waits up to two seconds for a platform ad
 * video, or skips the wait when gem costs apply, and then determines the rewards. A click on a
 * reward either asks the player to confirm spending gems or goes straight on. The flow then zooms
 * the camera in, mutes audio for the ad and applies the chosen buff if it finished. State shared
 * across these callbacks includes the selected entry, the saved mute flags, the ad-ready
 * subscription and the delayed re-check coroutine. Services are resolved from the AppContext
 * container in the constructor.
 */
using CoRoutine;
using DIFramework;
using GuildQuestAnalytics;
using Inventory;
using Inventory.Commands;
using Inventory.AccountBuffs;
using Localization;
using Net.Services.AdWatch;
using Net.Services.Inventory;
using Platforms;
using Player;
using Sounds;
using System;
using System.Collections;
using System.Collections.Generic;
using Theatre.Commands;
using UI.Hud;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Theatre
{
	public class TheatreSceneController
	{
		private const float FETCH_CONTENT_TIMEOUT_SEC = 2.0f;

		public TheatreSceneView theatreSceneView;
		public List<Camera> DisabledCameras;

		/// <summary>
		/// Starts as Disposable.Empty, so Dispose in onVideoReady or closeScene does nothing
		/// harmful before a real subscription exists.
		/// </summary>
		private IDisposable videoReadyDisposable = Disposable.Empty;
		
		private RewardListElemView[] rewardListElemViews;
		private RewardListElemView selectedRewardListElemView;
		
		private PlayerModel playerModel;
		private CoRoutineRunner coRoutineRunner;
		private InventoryService inventoryService;
		private AdWatchSaveDataService adWatchSaveDataService;
		private AnalyticsController analyticsController;
		
		private Coroutine newRewardsShowingCoRoutine;
		private bool soundsMuted;
		private bool musicMuted;
		
		public TheatreSceneController(TheatreSceneView theatreSceneView)
		{
			this.theatreSceneView = theatreSceneView;
			theatreSceneView.CloseSceneButton.onClick.AddListener(closeScene);
			
			playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
			inventoryService = AppContext.Container.GetRegisteredInstance<InventoryService>();
			adWatchSaveDataService = AppContext.Container.GetRegisteredInstance<AdWatchSaveDataService>();
			analyticsController = AppContext.Container.GetRegisteredInstance<AnalyticsController>();
		}

		private void closeScene()
		{
			// Only set while a delayed re-check is pending. showRewardsAfterDelay clears it when
			// it runs.
			if (newRewardsShowingCoRoutine != null)
			{
				coRoutineRunner.StopCoroutine(newRewardsShowingCoRoutine);
			}
			
			new CloseTheatreSceneCMD().Execute();
			
			// Disposing ends a pending ad-ready subscription, so its callbacks cannot run after
			// the scene closes.
			videoReadyDisposable.Dispose();
		}

		public void ShowView()
		{
			theatreSceneView.ShowFetchingContent();
			// Content is assumed available at first. failFetchContentAfterDelay sets it to false
			// if the ad never becomes ready.
			playerModel.AdWatchDataModel.IsAdContentAvailable = true;
			theatreSceneView.PlayIntroTween(onIntroTweenCompleted);
			
			if (playerModel.AdWatchDataModel.UsingGemCosts())
			{
				onVideoReady(true);
			}
			else
			{
				// Where and Take(1) complete on the first true value. Timeout raises an error if
				// none arrives within two seconds, and that error is routed to
				// failFetchContentAfterDelay.
				videoReadyDisposable = Helper.GetPlatformAd()
					.VideoReady
					.Where(v => v)
					.Take(1)
					.Timeout(TimeSpan.FromSeconds(FETCH_CONTENT_TIMEOUT_SEC))
					.Subscribe(onVideoReady, failFetchContentAfterDelay);
			}
		}

		private void failFetchContentAfterDelay(Exception e)
		{
			playerModel.AdWatchDataModel.IsAdContentAvailable = false;
			// Goes on as if the video were ready, so rewards are still determined, with the
			// availability flag now false.
			onVideoReady(true);
		}
		
		private void onVideoReady(bool isVideoReady)
		{
			videoReadyDisposable.Dispose();
			
			if (playerModel.AdWatchDataModel.UsingGemCosts())
			{
				theatreSceneView.SetGemsInventoryText(playerModel.InventoryModel.GemsCurrencyAmount);
			}
			
			new DetermineRewardsCMD(theatreSceneView, onRewardsDetermined).Execute();
		}

		private void onRewardsDetermined(int totalSecondsToNextShowing, RewardListElemView[] rewardListElems)
		{
			rewardListElemViews = rewardListElems;

			// A null array means there are no entries to show. The controller waits the given
			// seconds and then runs DetermineRewardsCMD again through the same callback.
			if (rewardListElemViews == null)
			{
				newRewardsShowingCoRoutine = coRoutineRunner.StartCoroutine(showRewardsAfterDelay(totalSecondsToNextShowing));
				return;
			}
			
			for (int i = 0; i < rewardListElemViews.Length; i++)
			{
				rewardListElemViews[i].Clicked += onRewardClicked;
			}

			// The reset time is only shown while time remains before the gem cost resets.
			if (playerModel.AdWatchDataModel.GetCostResetTimeRemaining().TotalSeconds > 0)
			{
				theatreSceneView.SetResetTimeText(playerModel.AdWatchDataModel.GetCostResetTimeRemaining());
			}
		}

		private IEnumerator showRewardsAfterDelay(int secondsDelay)
		{
			// WaitForSeconds runs on scaled game time, unlike the countdown view, which uses
			// unscaled time.
			yield return new WaitForSeconds(secondsDelay);
			
			newRewardsShowingCoRoutine = null;
			
			new DetermineRewardsCMD(theatreSceneView, onRewardsDetermined).Execute();
		}

		private void onIntroTweenCompleted()
		{
		}

		private void onRewardClicked(RewardListElemView rewardListElemView)
		{
			selectedRewardListElemView = rewardListElemView;

			// On the ad path there is nothing to pay, so the confirmation step is skipped.
			if (!playerModel.AdWatchDataModel.UsingGemCosts())
			{
				onGemPurchaseConfirmed();
				return;
			}
			
			// The player may buy when they hold at least the cost. With a cost of 10, 10 gems
			// opens the confirmation and 9 shows the not-enough message.
			if (playerModel.InventoryModel.GemsCurrencyAmount >= playerModel.AdWatchDataModel.GetGemsCost())
			{
				theatreSceneView.ShowConfirmGemPurchaseMessage(onGemPurchaseConfirmed);			
			}
			else
			{
				theatreSceneView.ShowNotEnoughGemsMessage();
			}
		}

		private void onGemPurchaseConfirmed()
		{
			// Closing is blocked for the whole close-up and ad. onAdWatchCompleted turns it back
			// on whatever the result.
			theatreSceneView.CloseSceneButton.interactable = false;
			theatreSceneView.RewardSelectionView.Focus(selectedRewardListElemView);
			theatreSceneView.PlayCloseUpTween(onCloseUpTweenCompleted);
		}
		
		private void onCloseUpTweenCompleted()
		{
			// The current mute states are saved so onAdWatchCompleted can restore exactly what the
			// player had, not force audio on.
			soundsMuted = SoundController.SoundEffectsMuted;
			musicMuted = SoundController.MusicMuted;
			SoundController.SetSoundEffectsMuted(true);
			SoundController.SetMusicMuted(true);
			
			if (playerModel.AdWatchDataModel.UsingGemCosts())
			{
				// Gem purchases skip the ad and are treated as a finished watch.
				onAdWatchCompleted(PlatformAd.ShowResult.Finished);
			}
			else
			{
				Helper.GetPlatformAd()
					.ShowAd()
					.Subscribe(onAdWatchCompleted);				
			}
		}

		private void onAdWatchCompleted(PlatformAd.ShowResult showResult)
		{
			SoundController.SetSoundEffectsMuted(soundsMuted);
			SoundController.SetMusicMuted(musicMuted);
			theatreSceneView.CloseSceneButton.interactable = true;
			
			if (showResult == PlatformAd.ShowResult.Finished)
			{
				playerModel.ActiveItemBuffsCollection.ApplyBuffFromItem(selectedRewardListElemView.AccountBuffItemModel);
				AppContext.Container.GetRegisteredInstance<HudUIController>().HudUIView.AdWatchAndBuffButton.SetActiveAccountBuff(
					selectedRewardListElemView.AccountBuffItemModel, selectedRewardListElemView.GetImageTexture());
				
				// The next showing is pushed out by the fixed delay, and RewardIDs is cleared, so
				// the current rewards are not offered again.
				DateTime nextShowingDate = DateTime.UtcNow.Add(AdWatchDataModel.NEXT_SHOWING_DELAY);
				playerModel.AdWatchDataModel.NextShowingDate = nextShowingDate;
				playerModel.AdWatchDataModel.RewardIDs = null;
				
				if (playerModel.AdWatchDataModel.UsingGemCosts())
				{
					// The cost is read before the multiplier goes up, so the player pays the
					// current price and the next purchase uses the raised multiplier. The cooldown
					// restarts from now on every gem purchase.
					int gemsCost = playerModel.AdWatchDataModel.GetGemsCost();
					playerModel.InventoryModel.GemsCurrencyAmount -= gemsCost;
					inventoryService.ConsumeGems(gemsCost);
					playerModel.AdWatchDataModel.GemsCostMultiplier++;
					playerModel.AdWatchDataModel.MultiplierCoolDownCompletionDate = DateTime.UtcNow + AdWatchDataModel.COST_RESET_PERIOD;
					theatreSceneView.SetGemsInventoryText(playerModel.InventoryModel.GemsCurrencyAmount);
				}
				
				// The save happens after all model changes, so the saved data includes the new
				// dates and multiplier.
				adWatchSaveDataService.SavePlayerAdWatchDataModel(playerModel.AdWatchDataModel);
				
				selectedRewardListElemView.SetApplied(true);
				
				theatreSceneView.ShowBuffActivatedText();
				
				AnalyticEvent analyticsEvent = new AnalyticEvent("TheatreBoostActivated");
				analyticsEvent.AddInformation("TheatreBoostItemID", selectedRewardListElemView.AccountBuffItemModel.ID);
				analyticsEvent.AddInformation(
					"TheatreBoostPurchaseType",
					playerModel.AdWatchDataModel.UsingGemCosts() ? BoostPurchaseType.Gem.ToString() : BoostPurchaseType.AdWatch.ToString());
				
				analyticsController.SendMessage(analyticsEvent);
			}
			else
			{
				// Any result other than Finished sends the camera back and restores the full
				// reward list for another choice.
				theatreSceneView.PlayMoveFromScreenTween();
				theatreSceneView.RewardSelectionView.UnFocus();				
			}
		}
	}
}
