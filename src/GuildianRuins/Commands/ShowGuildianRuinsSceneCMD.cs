/*
 * Opens the Guildian Ruins scene additively. It disables the skill points button and waits for the
 * scene-loaded event. It then builds and registers the scene controller from the single scene
 * view, starts the ruins music and sound group, and disables every other enabled camera. One frame
 * later it makes the ruins scene active.
 */
using System;
using AppSceneManagement;
using DIFramework;
using UnityEngine.SceneManagement;
using System.Collections;
using CoRoutine;
using System.Collections.Generic;
using UI.Hud;
using Sounds;
using UnityEngine.UI;
using UnityEngine;
namespace GuildianRuins.Commands
{
	public class ShowGuildianRuinsSceneCMD
	{
		private AppSceneController appSceneController;
		private CoRoutineRunner coRoutineRunner;
		private List<Camera> disabledCameras;
		public ShowGuildianRuinsSceneCMD()
		{
			appSceneController = AppContext.Container.GetRegisteredInstance<AppSceneController> ();
			coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner> ();
		}

		public void Execute()
		{
			HudUIController hudUIController = AppContext.Container.GetRegisteredInstance<HudUIController>();
			hudUIController.HudUIView.SkillPointsButton.interactable = false;

			// The handler is subscribed before the load starts, so a load that finishes at once is
			// not missed.
			appSceneController.AdditiveSceneLoaded += onAdditiveSceneLoaded;
			appSceneController.LoadSceneAdditiveAsync ("GuildianRuins");
		}

		private void onAdditiveSceneLoaded(AdditiveAppSceneRoot additiveAppSceneRoot)
		{
			// The handler removes itself, so later additive loads do not rerun this setup.
			appSceneController.AdditiveSceneLoaded -= onAdditiveSceneLoaded;
			GuildianRuinsSceneView[] guildianRuinsSceneViews = GameObject.FindObjectsOfType<GuildianRuinsSceneView>();
			// Zero or several views both throw, before any sound or controller setup happens.
			if (guildianRuinsSceneViews.Length != 1) 
			{
				throw new Exception("TranmuteScene must contain exactly one TransmuteSceneView GameObject.");
			}
			SoundController.PlayMusicGuildianRuins();
			SoundController.ActivateSoundGroup(SoundGroup.GuildianRuins);
			GuildianRuinsSceneView guildianRuinsSceneView = guildianRuinsSceneViews[0];
			GuildianRuinsSceneController guildianRuinsSceneController = new GuildianRuinsSceneController(guildianRuinsSceneView);
			AppContext.Container.RegisterInstance<GuildianRuinsSceneController>(guildianRuinsSceneController);
			guildianRuinsSceneController.ShowView();

			// Every other camera whose object is active and whose component is enabled is turned
			// off. The list is handed to the controller so the close command can turn those
			// cameras back on.
			Camera[] cameras = GameObject.FindObjectsOfType<Camera>();
			List<Camera> localDisabledCameras = new List<Camera>();
			for(int i = 0; i < cameras.Length; i++)
			{
				if(cameras[i] != guildianRuinsSceneView.MainCamera && cameras[i].gameObject.activeSelf && cameras[i].enabled)
				{
					localDisabledCameras.Add(cameras[i]);
					cameras[i].enabled = false;
				}
			}
			guildianRuinsSceneController.DisabledCameras = localDisabledCameras;
			coRoutineRunner.StartCoroutine(activateSceneAfterDelay());
		}

		private IEnumerator activateSceneAfterDelay()
		{
			// Waiting one frame before SetActiveScene gives the newly loaded scene time to be
			// ready.
			yield return null;
			SceneManager.SetActiveScene (SceneManager.GetSceneByName ("GuildianRuins"));
		}
	}
}
