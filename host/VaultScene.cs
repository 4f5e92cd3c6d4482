// The vault's scene ("ChestInventory"), as Unity's scene holds it: the additive root, the
// ChestInventorySceneView with its chest stack template, reward grid (with its reward cell
// template), melt view (its confirm dialog holding the confirm buttons and text), melting pit and
// camera spots, and the camera named "ChestInventoryCamera" that the code looks for. The stand-in
// fills the rest of the view's serialized fields.
using AppSceneManagement;
using ChestInventory;
using ChestInventory.Melting;
using Inventory.BuffCards;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Prefab;
using static Host.SceneBuilder;

namespace Host
{
	internal static class VaultScene
	{
		private const int CAMERA_JUMP_SPOTS = 3;

		/// <summary>A card prefab is a model: its mesh beside its renderer.</summary>
		public static void Declare()
		{
			Engine.Companions[typeof(ItemCardView)] = new[] { typeof(MeshFilter) };
		}

		public static void Build()
		{
			New<AdditiveAppSceneRoot>("AdditiveAppSceneRoot");
			ChestInventorySceneView view = New<ChestInventorySceneView>("ChestInventorySceneView");
			view.ChestInventoryCamera = Under<Camera>(view, "ChestInventoryCamera");
			Under<ChestInventoryView>(view, "ChestInventoryView");
			view.MeltChestsUIView = Under<MeltChestsUIView>(view, "MeltChestsUIView");
			Transform confirmDialog = Holder("ConfirmDialogGameObject", view.MeltChestsUIView.transform);
			view.MeltChestsUIView.ConfirmDialogGameObject = confirmDialog.gameObject;
			view.MeltChestsUIView.ConfirmMeltButton = Under<Button>(confirmDialog, "ConfirmMeltButton");
			view.MeltChestsUIView.CancelMeltButton = Under<Button>(confirmDialog, "CancelMeltButton");
			view.MeltChestsUIView.ConfirmationChestsNameText = Under<TextMeshProUGUI>(confirmDialog, "ConfirmationChestsNameText");
			view.RewardsGridView = Under<RewardsGridView>(view, "RewardsGridView");
			Under<RewardView>(view.RewardsGridView, "RewardView");
			view.RewardsGridView.ContinueText = Under<TextMeshProUGUI>(view.RewardsGridView, "ContinueText");
			view.RewardsGridView.ContinueText.text = "Tap to continue";
			view.RewardsGridView.LocalizedMoreText = Under<TMProLocalizedText>(view.RewardsGridView, "LocalizedMoreText");
			view.RewardsGridView.LocalizedMoreText.Token = "chestinventory.rewardsgridview.more";
			view.CameraJumpTweenDestinations = new Transform[CAMERA_JUMP_SPOTS];
			for (int i = 0; i < CAMERA_JUMP_SPOTS; i++)
			{
				view.CameraJumpTweenDestinations[i] = new GameObject("CameraJumpSpot" + i).transform;
				view.CameraJumpTweenDestinations[i].SetParent(view.transform, false);
				view.CameraJumpTweenDestinations[i].localPosition = new Vector3(-4f + 4f * i, 6f, -10f);
			}
		}
	}
}
