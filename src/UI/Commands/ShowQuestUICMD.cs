/*
 * Opens a quest node's UI. Execute switches the HUD to purchase mode, creates or reuses the
 * registered QuestUIController, and tweens the zone camera over the node's zone view. The quest
 * controller is attached and shown only in the focus tween's completion callback.
 */
using System;
using World.Zones.Quests;
using UI.Quests;
using DIFramework;
using TouchToMoveCam;
using UnityEngine;
using DG.Tweening;
using World.Commands;
using UI.Hud;
using World;

namespace UI.Commands
{
	public class ShowQuestUICMD
	{
		private const float FOCUS_TWEEN_TIME_SEC = 0.3f;
		/// <summary>
		/// 45 here against 65 in ShowCityUICMD.
		/// </summary>
		private const float ZONE_CAMERA_HEIGHT = 45f;
		/// <summary>
		/// x is 0.68 instead of the 0.5 screen centre that ShowCityUICMD uses.
		/// </summary>
		private static readonly Vector2 SCREEN_SPACE_OFFSET_NORMALIZED = new Vector2(0.68f,0.5f);

		private QuestNodeController questNodeController;
		private QuestNodeZoneView questNodeZoneView;
		private QuestUIController questUIController;
		private HudUIController hudUIController;
		private bool retainPreviousCameraPosition;

		public ShowQuestUICMD (QuestNodeController questNodeController, QuestNodeZoneView questNodeZoneView, bool retainPreviousCameraPosition = false)
		{
			this.questNodeController = questNodeController;
			this.questNodeZoneView = questNodeZoneView;
			this.retainPreviousCameraPosition = retainPreviousCameraPosition;
			hudUIController = AppContext.Container.GetRegisteredInstance<HudUIController> ();
		}

		public void Execute ()
		{
			hudUIController.SetPurchaseHudUI ();
			//Get reference to QuestUIController if already registered
			if (!AppContext.Container.HasRegisteredInstance<QuestUIController> ())
			{
				//Create and wrap in Controler class for additional controller functionality
				QuestUIView questUIViewPrefab = Resources.Load<QuestUIView> ("UIViewPrefabs/QuestUIView");
				QuestUIView questUIView = GameObject.Instantiate (questUIViewPrefab) as QuestUIView;
				questUIView.transform.SetParent (AppContext.Instance.transform, false);
				questUIView.gameObject.SetActive (false);
				questUIController = new QuestUIController (questUIView);
				//Make registered instance for future access
				AppContext.Container.RegisterInstance<QuestUIController> (questUIController);
				AppContext.Container.GetRegisteredInstance<RootUIController> ().RegisterUIController (questUIController);
			} else {
				questUIController = AppContext.Container.GetRegisteredInstance<QuestUIController> ();
			}

			Camera zoneCamera = GameObject.FindObjectOfType<TouchToMoveCamera>().Camera;
			// With retain set, the earlier saved position is kept. Example: the camera starts at
			// A, quest 1 focuses it to B, and quest 2 opened with retain still holds A rather than
			// B.
			if (!retainPreviousCameraPosition)
			{
				questUIController.OriginalCameraPosition = zoneCamera.transform.position;
			}

			new FocusCameraOnZoneTransform(zoneCamera, questNodeZoneView.transform.position, SCREEN_SPACE_OFFSET_NORMALIZED, 
				ZONE_CAMERA_HEIGHT, FOCUS_TWEEN_TIME_SEC, onFocusCompleted).Execute();
		}

		private void onFocusCompleted()
		{
			questUIController.SetQuestNodeController (questNodeController);
			questUIController.ShowView ();
		}
	}
}
