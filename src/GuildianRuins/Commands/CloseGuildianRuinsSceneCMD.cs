/*
 * Closes the additive Guildian Ruins scene. It re-enables the skill points button and the cameras
 * disabled on open, destroys and unregisters the scene controller, unloads the scene and unused
 * assets, and stops the music. It then restores the world map sound group if that view is
 * registered and visible, and otherwise the zone sound group.
 */
using System;
using AppSceneManagement;
using DIFramework;
using Sounds;
using UI.Hud;
using UI.WorldMap;
using UnityEngine.UI;
using UnityEngine;
namespace GuildianRuins.Commands
{
	class CloseGuildianRuinsSceneCMD
	{
		private AppSceneController appSceneController;
		private GuildianRuinsSceneController guildianRuinsSceneController;
		public CloseGuildianRuinsSceneCMD()
		{
			appSceneController = AppContext.Instance.DependencyContainer.GetRegisteredInstance<AppSceneController>();
			guildianRuinsSceneController = AppContext.Instance.DependencyContainer.GetRegisteredInstance<GuildianRuinsSceneController>();
		}
		public void Execute()
		{
			HudUIController hudUIController = AppContext.Container.GetRegisteredInstance<HudUIController>();
			hudUIController.HudUIView.SkillPointsButton.interactable = true;

			// The controller must still be registered here, because it holds the cameras disabled
			// when the scene was shown.
			for(int i = 0; i < guildianRuinsSceneController.DisabledCameras.Count; i++)
			{
				guildianRuinsSceneController.DisabledCameras[i].enabled = true;
			}
			guildianRuinsSceneController.Destroy();
			AppContext.Container.UnregisterInstance<GuildianRuinsSceneController>();
			appSceneController.UnloadAdditiveScene("GuildianRuins");
			// Runs after the scene unload is requested, so assets used only by the ruins can be
			// released.
			Resources.UnloadUnusedAssets();
			SoundController.StopMusic();
			SoundController.DeactivateSoundGroup(SoundGroup.GuildianRuins);
			if(AppContext.Container.HasRegisteredInstance<WorldMapUIController>() && AppContext.Container.GetRegisteredInstance<WorldMapUIController>().IsViewVisible)
			{
				SoundController.ActivateSoundGroup(SoundGroup.WorldMap);
			}
			else
			{
				SoundController.ActivateSoundGroup(SoundGroup.Zone);
			}
		}
	}
}
