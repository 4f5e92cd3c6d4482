// The objects of each scene that the game loads by name, as the game's scenes hold them: Unity
// would load them from the scene files. Engine.Build fills their serialized fields.
using System;
using System.Collections.Generic;
using AppSceneManagement;
using Boot;
using LoginCreate;
using Localization;
using TMPro;
using UnityEngine;
using World;

namespace Host
{
	public static class SceneBuilder
	{
		public const string BOOT = "Boot";

		/// <summary>
		/// Scene name to builder; zone scenes are left out of this table and handled in Build.
		/// </summary>
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>
		{
			{ BOOT, () => New<BootSceneView>("BootSceneView").NextSceneName = AppSceneConstants.LOGINCREATE },
			{ AppSceneConstants.TRANSITION, () => new GameObject("TransitionCamera") },
			{ AppSceneConstants.LOGINCREATE, () =>
				{
					// The startup component lives on a child of the scene's AppSceneRoot; the
					// World scene follows the same layout.
					Under<LoginCreateSceneStartup>(New<AppSceneRoot>("AppSceneRoot"), "LoginCreateSceneStartup");
					New<LoginCreateView>("LoginCreateView");
				} },
			{ AppSceneConstants.WORLD, () => Under<WorldSceneStartup>(New<AppSceneRoot>("AppSceneRoot"), "WorldSceneStartup") },
			{ AppSceneConstants.CARD_COLLECTION, CardScenes.BuildCardCollection },
			{ AppSceneConstants.TRANSMUTE, CardScenes.BuildTransmute },
			{ AppSceneConstants.THEATRE, TheatreScene.Build },
			{ AppSceneConstants.CHEST_INVENTORY, VaultScene.Build },
			{ AppSceneConstants.GUILDIAN_RUINS, GuildianRuinsScene.Build },
		};

		/// <summary>Components that the game's prefabs hold beside a component of the key type.</summary>
		public static void DeclarePrefabContents()
		{
			// A localized text is declared to sit beside a TextMeshProUGUI on the same object.
			Engine.Companions[typeof(TMProLocalizedText)] = new[] { typeof(TextMeshProUGUI) };
			ZonePrefabs.Declare();
			CardScenes.Declare();
			DailiesPrefabs.Declare();
			WorldMapPrefabs.Declare();
			TutorialPrefabs.Declare();
			SettingsPrefabs.Declare();
			VaultScene.Declare();
			StorePrefabs.Declare();
		}

		public static void Build(string sceneName)
		{
			Action build;
			// Zone names are checked before the table, and any other unknown name throws
			// InvalidOperationException.
			if (ZoneScenes.IsZone(sceneName)) build = () => ZoneScenes.Build(sceneName);
			else if (!scenes.TryGetValue(sceneName, out build)) throw new InvalidOperationException("The host has no scene named " + sceneName);
			Engine.Build(build);
			// Runs only after the scene's objects exist, since it hooks into the scene that was
			// just built.
			TutorialPrefabs.HookScene(sceneName);
		}

		internal static T New<T>(string name) where T : Component
		{
			// A new root object with a plain Transform.
			return new GameObject(name).AddComponent<T>();
		}

		/// <summary>
		/// With false, the child keeps its local values instead of its world position.
		/// </summary>
		internal static T Under<T>(Component parent, string name) where T : Component
		{
			T child = New<T>(name);
			child.transform.SetParent(parent.transform, false);
			return child;
		}
	}
}
