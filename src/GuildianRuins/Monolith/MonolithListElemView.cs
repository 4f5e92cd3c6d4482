/*
 * Views one monolith: it holds the card, stats and star points views, swaps in new card views with
 * particle bursts, and tweens the camera between destination transforms. Each camera move runs a
 * DOTween position tween and a look-at tween of equal length, and only the position tween carries
 * the completion callback. A return to center is faster the more directly the camera already faces
 * the center destination.
 */
using System;
using GuildianRuins.Monolith.Stats;
using GuildianRuins.Monolith.StarPoints;
using Inventory.BuffCards;
using DG.Tweening;
using UnityEngine;

namespace GuildianRuins.Monolith
{
	public class MonolithListElemView : MonoBehaviour
	{
		private const float	MIN_CENTER_TWEEN_SEC						= 0.3f;
		private const float	TWEEN_TO_CENTER_INTRO_SEC				= 1.8f;
		private const float	TWEEN_TO_CENTER_SEC							= 1.0f;
		private const float	TWEEN_TO_STAR_POINTS_SEC					= 0.35f;
		private const float	TWEEN_TO_EQUIP_CARDS_SEC					= 0.35f;
		private const float	INTRO_TWEEN_DELAY_SEC		= 0.3f;

		public StatsListView				StatsListView;
		public MonolithStarPointsView	MonolithStarPointsView;
		/// <summary>
		/// Set by MonolithListView when the element is created; the scene controller gives every
		/// monolith the main camera.
		/// </summary>
		[HideInInspector] public Camera					CameraToTween;

		[SerializeField] private Transform	CardMeshContainer;
		[SerializeField] private Transform	CenteredCamDestination;
		[SerializeField] private Transform	StarPointsCamDestination;
		[SerializeField] private Transform	EquipCardsCamDestination;

		[SerializeField] private ParticleSystem	UpgradeStarBurstParticles;
		[SerializeField] private ParticleSystem	DowngradeBurstParticles;

		private ItemCardView	curItemCardView;


		private void Awake()
		{
			// Zeroes the local transform. MonolithListView parents with worldPositionStays false,
			// so the element ends at its container's origin.
			transform.localPosition			= Vector3.zero;
			transform.localRotation			= Quaternion.Euler(Vector3.zero);

			UpgradeStarBurstParticles.Stop();
			UpgradeStarBurstParticles.Clear();

			DowngradeBurstParticles.Stop();
			DowngradeBurstParticles.Clear();
		}

		
		public void SetCardView(ItemCardView itemCardView)
		{
			// Only one card view is kept; the previous card's game object is destroyed when a new
			// one arrives.
			if (curItemCardView != null)
				Destroy(curItemCardView.gameObject);

			curItemCardView				= itemCardView;
			itemCardView.transform.SetParent(CardMeshContainer, false);
		}

		public void PlayDowngradeCardViewTween(ItemCardView newItemCardView)
		{
			SetCardView(newItemCardView);

			// Stop and Clear before Play restart the burst from empty even if an earlier burst is
			// still playing.
			DowngradeBurstParticles.Stop();
			DowngradeBurstParticles.Clear();
			DowngradeBurstParticles.Play();
		}

		public void PlayUpgradeCardViewTween(ItemCardView newItemCardView)
		{
			SetCardView(newItemCardView);

			UpgradeStarBurstParticles.Stop();
			UpgradeStarBurstParticles.Clear();
			UpgradeStarBurstParticles.Play();
		}


		public void TweenCameraToCenter(bool isIntro, Action onCompleteHandler = null)
		{
			var tweenSpeedSec			= 0.0f;
			
			if (isIntro)
			{
				tweenSpeedSec			= TWEEN_TO_CENTER_INTRO_SEC;
			}
			else
			{
				// Worked: the dot product of -1..1 maps to 0..1. Facing straight at the
				// destination gives 1, so accel is 0 and the tween takes 0 s. Facing sideways
				// gives 0.5, so accel is 0.25 and the tween takes 0.25 s. Facing directly away
				// takes the full 1.0 s.
				var curToDest			= CenteredCamDestination.position - CameraToTween.transform.position;
				var curToDestNorm		= curToDest.normalized;
				var lookDir				= CameraToTween.transform.forward;
				var lookDirNorm			= lookDir.normalized;

				var lookVsCurToDest		= Vector3.Dot(lookDirNorm, curToDestNorm);
				lookVsCurToDest			= (lookVsCurToDest + 1.0f) * 0.5f;		// convert to 0-1
				var accel				= 1.0f - lookVsCurToDest;
				accel					*= accel;
				tweenSpeedSec			= TWEEN_TO_CENTER_SEC * accel;
			}

			var easingEquation			= Ease.InOutCubic;
			// The intro uses a fixed 1.8 s, started after a 0.3 s delay.
			tweenCameraTo(CenteredCamDestination, tweenSpeedSec, easingEquation, onCompleteHandler, isIntro ? INTRO_TWEEN_DELAY_SEC : 0.0f);
		}

		public void TweenCameraToStarPoints(Action onCompleteHandler = null)
		{
			var tweenSpeedSec			= TWEEN_TO_STAR_POINTS_SEC;
			var easingEquation			= Ease.InOutCubic;
			tweenCameraTo(StarPointsCamDestination, tweenSpeedSec, easingEquation, onCompleteHandler);
		}

		public void TweenCameraToEquipCards(Action onCompleteHandler = null)
		{
			var tweenSpeedSec			= TWEEN_TO_EQUIP_CARDS_SEC;
			var easingEquation			= Ease.InOutCubic;
			tweenCameraTo(EquipCardsCamDestination, tweenSpeedSec, easingEquation, onCompleteHandler);
		}


		private void tweenCameraTo(Transform destinationTransform, float timeSec, Ease easing, Action onCompleteHandler = null, float delaySec = 0.0f)
		{
			// Only the move tween reports completion; the look tween runs for the same time.
			var tween	= CameraToTween.transform.DOMove(destinationTransform.position, timeSec).SetEase(easing);
			if (onCompleteHandler != null)
				tween.OnComplete(() => { onCompleteHandler(); });
			// Aims at a point 99999 units from the world origin along the destination's forward
			// axis. At that distance the camera ends facing nearly along that axis.
			var tween2	= CameraToTween.transform.DOLookAt(destinationTransform.forward * 99999.0f, timeSec);
			
			if (delaySec > 0.0f)
			{
				// Both tweens get the same delay, so position and rotation start together.
				tween.SetDelay(delaySec);
				tween2.SetDelay(delaySec);
			}
		}

	}
}
