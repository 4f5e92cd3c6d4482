/*
 * Plays a chest-opening sequence while the vault service unlocks the chest, then credits the
 * rewards to the player. Execute hides the navigation and gem UI, records the chest's pose, starts
 * the camera and chest jump tweens, and sends the unlock request. When the camera jump ends, the
 * chest shakes until onChestContainerOpened has filled chestRewardItemModels. revealRewards then
 * removes the chests and hands the rewards to ShowAndClaimRewardsCMD. Claiming the rewards, or a
 * ContainerNotOwned failure, returns the camera through returnCameraToStart to
 * onCamReturnTweenCompleted, which restores the UI and calls the completion handler. Any other
 * failure resends the unlock request after a delay that grows by one second each time.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using DIFramework;
using Inventory;
using Inventory.Bundle;
using Inventory.Chests;
using Sounds;
using Player;
using CoRoutine;
using Net.Services.Inventory;
using System;
using Inventory.Commands;

namespace ChestInventory.Commands
{
	public class OpenChestCMD
	{
		/// <summary>
		/// Look-at targets are placed this far along a transform's forward vector, so the camera
		/// ends up facing that transform's forward direction.
		/// </summary>
		const float FWD_VECT_EXTENSION = 9999f;

		const float REWARD_REVEAL_CAM_TWEEN_TIME_SEC = 0.6f;
		const float REWARD_REVEAL_DONE_CAM_TWEEN_TIME_SEC = 0.3f;

		const float CHEST_SHAKE_DELAY_SEC = 0.1f;
		const float CHEST_SHAKE_TIME_MIN_SEC = 0.5f;

		const float JUMP_CHEST_TWEEN_TIME_SEC = 0.3f;
		const float JUMP_CHEST_HEIGHT = 5f;
		const float JUMP_CAM_TWEEN_TIME_SEC = 0.5f;
		const float JUMP_CAM_MULTI_TWEEN_TIME_SEC = 1f;
		const float JUMP_CHEST_Y_ROTATION_ABS = 10f;

		const float FAILED_UNLOCK_RESEND_DELAY_SEC = 1f;

		const float CONSUME_MULTI_CHEST_SERVICE_DELAY = 1f;

		const float CHEST_BOX_COLLIDER_SCALE = 0.7f;

		/// <summary>
		/// The chest stack being opened. It is removed from inventory by numToOpen on reveal, or
		/// removed outright when the vault reports it is not owned.
		/// </summary>
		ChestItemModel playerOwnedChestItemModel;
		ChestInventoryView chestInventoryView;
		ChestInventorySceneView chestInventorySceneView;

		/// <summary>
		/// Selects the service calls: 1 unlocks a single container by instance or item ID. Any
		/// other value uses the ten-container unlock and consume calls and spawns extra chest
		/// copies.
		/// </summary>
		int numToOpen;

		System.Action<ChestItemModel, ChestInventoryView> onCompleteHandler;

		VaultService vaultService;
		PlayerModel playerModel;
		CoRoutineRunner coRoutineRunner;

		/// <summary>
		/// Stays null until onChestContainerOpened finishes. shakeChestAfterDelay polls this for
		/// null to know when the rewards are ready.
		/// </summary>
		List<ItemModel> chestRewardItemModels;

		/// <summary>
		/// Currency totals start from the service's CurrencyCollection. Bundle rewards add to them,
		/// and XP and gold are then scaled by player level.
		/// </summary>
		int totalGemsCurrency;
		double totalXpBoostAmount;
		double totalGoldCurrency;
		int totalStarPointsCurrency;

		ChestView firstChestView;
		ChestView[] additionalChestViews;
		Coroutine spawnAdditionalChestsCoroutine;
		Vector3 chestOriginalPosition;
		Quaternion chestOriginalRotation;

		Tweener cameraRewardRevealMoveTween;
		Tweener cameraRewardRevealLookAtTween;

		/// <summary>
		/// Starts at 0 and grows by 1 on each resend, giving waits of 1, 2, 3 seconds and so on.
		/// </summary>
		float failedChestUnlockResendDelaySec;

		public OpenChestCMD(ChestItemModel playerOwnedChestItemModel, ChestInventoryView chestInventoryView, ChestInventorySceneView chestInventorySceneView, int numToOpen, Action<ChestItemModel, ChestInventoryView> onCompleteHandler)
		{
			this.playerOwnedChestItemModel = playerOwnedChestItemModel;
			this.chestInventoryView = chestInventoryView;
			this.chestInventorySceneView = chestInventorySceneView;
			this.numToOpen = numToOpen;
			this.onCompleteHandler = onCompleteHandler;

			vaultService = AppContext.Instance.DependencyContainer.GetRegisteredInstance<VaultService>();
			playerModel = AppContext.Instance.DependencyContainer.GetRegisteredInstance<PlayerModel>();
			coRoutineRunner = AppContext.Instance.DependencyContainer.GetRegisteredInstance<CoRoutineRunner>();
		}

		/// <summary>
		/// Unlocks by instance ID when a single chest has one, and falls back to the item ID
		/// otherwise.
		/// </summary>
		void unlockContainerByIDType(ChestItemModel chestItemModel)
		{
			if (numToOpen == 1)
			{
				//- singles open by instanceID first by default
				if (!string.IsNullOrEmpty(chestItemModel.InstanceID))
				{
					vaultService.UnlockContainerByInstanceID(chestItemModel.InstanceID);
				}
				else
				{
					//- can open by old ID-based method
					vaultService.UnlockContainerByItemID(chestItemModel.ID);
				}
			}
			else
			{
				//- multi-open currently only supports ID-type calls
				vaultService.UnlockTenContainers(chestItemModel.ID);
			}
		}

		/// <summary>
		/// Consumes the ten containers one second after a multi-open succeeds. It is started only
		/// from onChestContainerOpened.
		/// </summary>
		IEnumerator consumeMultipleChestsAfterDelay(string instanceID)
		{
			yield return new WaitForSeconds(CONSUME_MULTI_CHEST_SERVICE_DELAY);

			vaultService.ConsumeTenContainers(instanceID);
		}

		public void Execute()
		{
			// These UI containers stay hidden until onCamReturnTweenCompleted shows them again.
			chestInventorySceneView.NavButtonsContainer.gameObject.SetActive(false);
			chestInventorySceneView.GemsCountContainer.gameObject.SetActive(false);

			firstChestView = chestInventoryView.CurrentChestView;

			// The pose is saved so onCamReturnTweenCompleted can put the chest back after the jump
			// and shake tweens have moved it.
			chestOriginalPosition = firstChestView.transform.position;
			chestOriginalRotation = firstChestView.transform.rotation;

			if (numToOpen > 1)
			{
				spawnAdditionalChestsCoroutine = coRoutineRunner.StartCoroutine(spawnAdditionalChests());
			}

			// The handlers are subscribed before the unlock request, so a response raised during
			// the call is still handled. Both are unsubscribed on success or on ContainerNotOwned.
			vaultService.ContainerOpened += onChestContainerOpened;
			vaultService.ContainerOpenFailed += onChestOpenFailed;

			unlockContainerByIDType(playerOwnedChestItemModel);

			//- tween camera
			float jumpCamTweenTime = numToOpen > 1 ? JUMP_CAM_MULTI_TWEEN_TIME_SEC : JUMP_CAM_TWEEN_TIME_SEC;
			int randomCameraDestinationIndex = UnityEngine.Random.Range(0, chestInventorySceneView.CameraJumpTweenDestinations.Length - 1);
			Transform cameraJumpPoint = chestInventorySceneView.CameraJumpTweenDestinations[randomCameraDestinationIndex];
			// Completing the camera move, not the chest jump, is what starts the shake and,
			// through it, the reward reveal.
			chestInventorySceneView.ChestInventoryCamera.transform.DOMove(cameraJumpPoint.position, jumpCamTweenTime).SetEase(Ease.InQuad).OnComplete(onCamJumpTweenCompleted);
			chestInventorySceneView.ChestInventoryCamera.transform.DOLookAt(cameraJumpPoint.position + cameraJumpPoint.forward * FWD_VECT_EXTENSION, jumpCamTweenTime).SetEase(Ease.InQuad);

			//- tween chest
			float yAxisRotationDelta = UnityEngine.Random.Range(-JUMP_CHEST_Y_ROTATION_ABS, JUMP_CHEST_Y_ROTATION_ABS);
			// Adds a random yaw within ±10 degrees to the chest's current rotation for the jump.
			Vector3 toRotation = firstChestView.transform.rotation.eulerAngles + new Vector3(0, yAxisRotationDelta, 0);

			firstChestView.transform.DORotate(toRotation, JUMP_CHEST_TWEEN_TIME_SEC);
			firstChestView.transform.DOJump(chestInventorySceneView.ChestJumpTweenDestination.position, JUMP_CHEST_HEIGHT, 1, JUMP_CHEST_TWEEN_TIME_SEC).SetEase(Ease.Linear);

			SoundController.PlaySoundClip("Chest Jump Start");
		}

		IEnumerator spawnAdditionalChests()
		{
			// The first chest gets a shrunken collider so the physics-driven extra chests can land
			// on it. The collider is destroyed when the chests are hidden.
			BoxCollider boxCollider = firstChestView.gameObject.AddComponent<BoxCollider>();
			boxCollider.size = boxCollider.size * CHEST_BOX_COLLIDER_SCALE;

			// One extra chest is spawned for every two chests beyond the first, rounded up. For
			// example, numToOpen 10 gives (int)(9*0.5+0.5) = 5, and 2 gives 1.
			additionalChestViews = new ChestView[(int)(((numToOpen - 1) * 0.5f) + 0.5f)];
			float yDeltaPerIteration = 2f;
			for (int i = 0; i < additionalChestViews.Length; i++)
			{
				// One copy is spawned per frame instead of all in a single frame.
				yield return null;

				ChestView additionalChestView = UnityEngine.Object.Instantiate(firstChestView);

				float radius = 3.5f;
				Vector3 randomDir = new Vector3(UnityEngine.Random.Range(-1, 1), UnityEngine.Random.Range(-1, 1), UnityEngine.Random.Range(-1, 1));
				Vector3 spawnDelta = randomDir.normalized * radius;
				// Each later copy starts 2 units higher, so i = 3 adds 6 to the spawn height.
				spawnDelta.y += yDeltaPerIteration * i;

				additionalChestView.transform.position = chestInventorySceneView.AdditionalChestsSpawn.position + spawnDelta;
				additionalChestView.transform.localRotation = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0f, 200f), 0));

				Rigidbody rBody = additionalChestView.gameObject.AddComponent<Rigidbody>();
				// Freezing X and Z lets the downward impulse drop each copy straight onto the
				// stack.
				rBody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
				rBody.AddForce(Vector3.down * 50f, ForceMode.Impulse);

				additionalChestViews[i] = additionalChestView;
			}

			SoundController.PlaySoundClip("MultiChestDrop");
		}

		void onChestOpenFailed(VaultServiceError vaultServiceError)
		{
			// ContainerNotOwned ends the sequence without a reveal. The chest is dropped from
			// inventory, the spawned objects are torn down, and the camera returns. Every other
			// error retries the request.
			if (vaultServiceError == VaultServiceError.ContainerNotOwned)
			{
				vaultService.ContainerOpened -= onChestContainerOpened;
				vaultService.ContainerOpenFailed -= onChestOpenFailed;

				playerModel.InventoryModel.RemoveItem(playerOwnedChestItemModel, false);
				firstChestView.gameObject.SetActive(false);

				// The spawn coroutine is stopped first so no new copies appear after the existing
				// ones are destroyed.
				if (spawnAdditionalChestsCoroutine != null)
				{
					coRoutineRunner.StopCoroutine(spawnAdditionalChestsCoroutine);
				}

				if (firstChestView.GetComponent<BoxCollider>() != null)
				{
					UnityEngine.Object.Destroy(firstChestView.GetComponent<BoxCollider>());
				}

				if (additionalChestViews != null)
				{
					for (int i = 0; i < additionalChestViews.Length; i++)
					{
						// Slots can still be null if spawning was stopped partway through.
						if (additionalChestViews[i] != null)
						{
							UnityEngine.Object.Destroy(additionalChestViews[i].gameObject);
						}
					}
				}

				returnCameraToStart();
			}
			else
			{
				coRoutineRunner.StartCoroutine(resendUnlockRequestAfterDelay());
			}
		}

		IEnumerator resendUnlockRequestAfterDelay()
		{
			failedChestUnlockResendDelaySec++;

			Debug.LogWarning("Failed to unlock container.  Resending request in " + failedChestUnlockResendDelaySec + " sec.");

			yield return new WaitForSeconds(failedChestUnlockResendDelaySec);

			unlockContainerByIDType(playerOwnedChestItemModel);
		}

		/// <summary>
		/// Unsubscribes at once so later vault events do not re-enter this command.
		/// </summary>
		void onChestContainerOpened(List<ItemModel> rewardItemModels, CurrencyCollection currencyCollection)
		{
			vaultService.ContainerOpened -= onChestContainerOpened;
			vaultService.ContainerOpenFailed -= onChestOpenFailed;

			if (numToOpen > 1)
			{
				coRoutineRunner.StartCoroutine(consumeMultipleChestsAfterDelay(playerOwnedChestItemModel.InstanceID));
			}

			new UpdateItemsFromCatalogCMD(rewardItemModels).Execute();

			totalGemsCurrency = currencyCollection.GemsCurrency;
			totalXpBoostAmount = currencyCollection.XpCurrency;
			totalGoldCurrency = currencyCollection.GoldCurrency;
			totalStarPointsCurrency = currencyCollection.StarPointsCurrency;

			List<ItemModel> itemModels = new List<ItemModel>();
			// Bundles are not shown as items. Their gem, XP, gold and star point amounts are
			// folded into the currency totals.
			for (int i = 0; i < rewardItemModels.Count; i++)
			{
				if (rewardItemModels[i].ItemType == ItemType.Bundle)
				{
					BundleItemModel bundleItemModel = rewardItemModels[i] as BundleItemModel;
					totalGemsCurrency += bundleItemModel.GemAmount;
					totalXpBoostAmount += bundleItemModel.XpBoostAmount;
					totalGoldCurrency += bundleItemModel.GoldAmount;
					totalStarPointsCurrency += bundleItemModel.StarPointsAmount;
				}
				else
				{
					// The reward is expanded into one clone per stacked unit, and each clone keeps
					// the source's InstanceID. When the player does not yet own the item,
					// PlayfabRemainingUses gives the count instead.
					int stackedCount = rewardItemModels[i].StackedCount;

					if (playerModel.InventoryModel.GetItemByID(rewardItemModels[i].ID) == null)
					{
						stackedCount = rewardItemModels[i].PlayfabRemainingUses;
					}

					for (int j = 0; j < stackedCount; j++)
					{
						ItemModel clonedItemModel = rewardItemModels[i].Clone();
						clonedItemModel.InstanceID = rewardItemModels[i].InstanceID;
						itemModels.Add(clonedItemModel);
					}
				}
			}

			// XP grows linearly with level. For example, 100 XP with a multiplier of 0.05 at level
			// 4 gives 100 * (1 + 0.2) = 120, and the result is rounded up.
			double rewardedXP = totalXpBoostAmount * (1f + (playerOwnedChestItemModel.XPPerLevelMultiplier * playerModel.PlayerLevelModel.Level));
			totalXpBoostAmount = System.Math.Ceiling(rewardedXP);

			// Gold grows with level to the power 1.7. For example, 100 gold with a multiplier of
			// 0.1 at level 1 gives 100 + 100 * 0.1 * 1 = 110, rounded up.
			double rewardedGold = totalGoldCurrency + (totalGoldCurrency * playerOwnedChestItemModel.GoldPerLevelMultiplier * System.Math.Pow(playerModel.PlayerLevelModel.Level, 1.7f));
			totalGoldCurrency = System.Math.Ceiling(rewardedGold);

			playerModel.InventoryModel.GemsCurrencyAmount += totalGemsCurrency;
			playerModel.PlayerLevelModel.AddExperience(totalXpBoostAmount);
			playerModel.InventoryModel.GoldCurrencyAmount += totalGoldCurrency;
			playerModel.InventoryModel.TotalStarPointsCurrency += totalStarPointsCurrency;
			// This is assigned last, after every total is credited, because a non-null list is
			// what lets the shake loop move on to the reveal.
			chestRewardItemModels = itemModels;
		}

		void onCamJumpTweenCompleted()
		{
			coRoutineRunner.StartCoroutine(shakeChestAfterDelay());
		}

		IEnumerator shakeChestAfterDelay()
		{
			yield return new WaitForSeconds(CHEST_SHAKE_DELAY_SEC);

			// The shake duration is 99 seconds, far longer than any wait here, so the shake keeps
			// running until it is killed once the rewards arrive.
			Tweener chestShakeTween = firstChestView.transform.DOShakeRotation(CHEST_SHAKE_TIME_MIN_SEC * 198f, 5f, 90, 90f, true).SetEase(Ease.Linear);
			SoundController.PlaySoundClip("Treasure Chest Rumble");

			yield return new WaitForSeconds(CHEST_SHAKE_TIME_MIN_SEC);

			//- wait while chest services are pending
			while (chestRewardItemModels == null)
			{
				yield return new WaitForSeconds(CHEST_SHAKE_TIME_MIN_SEC);
			}

			chestShakeTween.Kill();

			coRoutineRunner.StartCoroutine(revealRewards());
		}

		IEnumerator revealRewards()
		{
			// The opened chests leave the inventory here, at reveal time, not when the service
			// responds.
			playerModel.InventoryModel.RemoveItemsByCount(playerOwnedChestItemModel, numToOpen);

			//- audio
			SoundController.PlaySoundClip(numToOpen <= 1 ? "Coin Splat" : "MultiChestOpen");
			SoundController.PlayLoopingSound("Coin Glitter Loop");

			new ShowAndClaimRewardsCMD(chestRewardItemModels, totalGemsCurrency, totalXpBoostAmount, totalGoldCurrency, totalStarPointsCurrency, chestInventorySceneView, onRewardsClaimed).Execute();

			// Waiting one frame lets ShowAndClaimRewardsCMD start before the chests are hidden and
			// the particle burst is shown.
			yield return null;

			//- hide chests
			chestInventorySceneView.ChestExplosionParticleSystem.gameObject.SetActive(true);
			firstChestView.gameObject.SetActive(false);

			if (firstChestView.GetComponent<BoxCollider>() != null)
			{
				UnityEngine.Object.Destroy(firstChestView.GetComponent<BoxCollider>());
			}

			if (additionalChestViews != null)
			{
				for (int i = 0; i < additionalChestViews.Length; i++)
				{
					UnityEngine.Object.Destroy(additionalChestViews[i].gameObject);
				}
			}

			//- update camera
			Transform rewardsRevealedDestination = chestInventorySceneView.RewardsRevealedDestination;
			// Both tweens are stored so onRewardsClaimed can kill them if the player claims the
			// rewards before they finish.
			cameraRewardRevealMoveTween = chestInventorySceneView.ChestInventoryCamera.transform.DOMove(rewardsRevealedDestination.position, REWARD_REVEAL_CAM_TWEEN_TIME_SEC).SetEase(Ease.OutBack);
			cameraRewardRevealLookAtTween = chestInventorySceneView.ChestInventoryCamera.transform.DOLookAt(rewardsRevealedDestination.position + rewardsRevealedDestination.forward * FWD_VECT_EXTENSION, REWARD_REVEAL_CAM_TWEEN_TIME_SEC).SetEase(Ease.OutExpo);
		}

		/// <summary>
		/// Passed to ShowAndClaimRewardsCMD as its completion callback. It stops the reveal audio,
		/// tweens and particles before sending the camera back.
		/// </summary>
		void onRewardsClaimed()
		{
			SoundController.StopLoopingSound();

			cameraRewardRevealMoveTween.Kill();
			cameraRewardRevealLookAtTween.Kill();

			chestInventorySceneView.ChestExplosionParticleSystem.gameObject.SetActive(false);

			returnCameraToStart();
		}

		/// <summary>
		/// Used by both the claim path and the ContainerNotOwned path. Only the look-at tween's
		/// completion continues the sequence.
		/// </summary>
		void returnCameraToStart()
		{
			Transform cameraStart = chestInventorySceneView.PreviousCameraStart;

			chestInventorySceneView.ChestInventoryCamera.transform.DOMove(cameraStart.position, REWARD_REVEAL_DONE_CAM_TWEEN_TIME_SEC);
			chestInventorySceneView.ChestInventoryCamera.transform.DOLookAt(cameraStart.position + cameraStart.forward * FWD_VECT_EXTENSION, REWARD_REVEAL_DONE_CAM_TWEEN_TIME_SEC).OnComplete(onCamReturnTweenCompleted);
		}

		void onCamReturnTweenCompleted()
		{
			// The chest's pose from before the jump is restored. Its active state is left as the
			// earlier steps set it.
			firstChestView.transform.position = chestOriginalPosition;
			firstChestView.transform.rotation = chestOriginalRotation;

			chestInventorySceneView.NavButtonsContainer.gameObject.SetActive(true);
			chestInventorySceneView.GemsCountContainer.gameObject.SetActive(true);

			// Hands the chest model and view back to the caller only after the camera has settled
			// and the UI is visible again.
			onCompleteHandler.Invoke(playerOwnedChestItemModel, chestInventoryView);
		}
	}
}
