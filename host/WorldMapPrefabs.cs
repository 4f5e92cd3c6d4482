// How the world map prefab (WorldMapUIView2) and the offline progress prefab arrange their objects,
// as Unity's prefab files would: the zone details pages are nested prefabs, the tabs are buttons
// that each open their page, the prestige texts and buttons sit in the containers that the view
// shows and hides, and the texts hold their tokens; the stand-in fills the rest of the fields.
using BackButtonManager;
using Localization;
using OfflineProgress;
using TMPro;
using UI.OfflineProgress;
using UI.WorldMap.ZoneDetails;
using UI.WorldMap.ZoneDetails.Navigation;
using UI.WorldMap.ZoneDetails.Pages;
using UI.WorldMap.ZoneDetails.Pages.Prestige;
using UnityEngine;
using UnityEngine.UI;
using static Host.Prefab;

namespace Host
{
	/// <summary>
	/// Registers, by view type, how the world map and offline progress views are shaped when they
	/// are made: tab buttons get a Button beside them, the zone details buttons each get the page
	/// they open, texts get their tokens, and the prestige texts and buttons are moved into the
	/// info or confirm containers. The guildians and prestige pages swap their shallow copies of
	/// nested views for full ones built by Nested.
	/// </summary>
	public static class WorldMapPrefabs
	{
		public static void Declare()
		{
			// The Button beside each tab is what the host's click command finds and presses.
			Engine.Companions[typeof(TabButton)] = new[] { typeof(Button) };
			Engine.Shapes[typeof(ZoneDetailsView)] = c =>
			{
				var details = (ZoneDetailsView)c;
				details.NextZoneButton.ZoneDetailPage = ZoneDetailPages.NextZone;
				details.PrevZoneButton.ZoneDetailPage = ZoneDetailPages.PrevZone;
				details.GuildiansTabButton.ZoneDetailPage = ZoneDetailPages.Guildians;
				details.PrestigeTabButton.ZoneDetailPage = ZoneDetailPages.Prestige;
				// The back button target lets the Back key close the zone details as it does the
				// settings view.
				details.CloseButton.gameObject.AddComponent<InputKeyBackButton>();
			};
			Engine.Shapes[typeof(OverviewPageView)] = c =>
			{
				var overview = (OverviewPageView)c;
				overview.DifficultyLocalizedText.Token = "worldmapuiview.overview.difficulty";
				overview.CityCountLocalizedText.Token = "worldmapuiview.overview.cities";
				overview.GuildhallsCountLocalizedText.Token = "worldmapuiview.overview.guildhalls";
				overview.QuestsCountLocalizedText.Token = "worldmapuiview.overview.quests";
				overview.BossesCountLocalizedText.Token = "worldmapuiview.overview.bosses";
				overview.GoldPerMinLocalizedText.Token = "zoneuiview.goldgenrate";
				overview.XpPerMinText.Token = "zoneuiview.xpgenrate";
			};
			Engine.Shapes[typeof(ZoneLockedPageView)] = c =>
			{
				Get<LocalizedTextBase>(c, "unlockConditionTextRef").Token = "worldmapuiview.lockedzoneinformation.condition";
				// This word is set as plain text, with no token.
				Get<TextMeshProUGUI>(c, "orTextRef").text = "or";
			};
			// The result is stored back in the field so the page holds the new view, not the
			// destroyed one.
			Engine.Shapes[typeof(GuildiansPageView)] = c => ((GuildiansPageView)c).EquippedGuildiansUIView = Nested(((GuildiansPageView)c).EquippedGuildiansUIView);
			Engine.Shapes[typeof(PrestigePageView)] = c => ((PrestigePageView)c).PrestigeUIView = Nested(((PrestigePageView)c).PrestigeUIView);
			Engine.Shapes[typeof(PrestigeUIView)] = c =>
			{
				var prestige = (PrestigeUIView)c;
				// These parts sit in the info container so that hiding it hides them all;
				// SetParent with false keeps their local positions.
				Transform info = prestige.PrestigeInfoContainer.transform;
				foreach (string field in new[] { "newPrestigeLevelInformationText", "prestigeTitleText", "recommendedLevelText", "starPointsToEarnText" })
				{
					Get<Component>(c, field).transform.SetParent(info, false);
				}
				Get<GameObject>(c, "alreadyEarnedStarPointsForDifficulty").transform.SetParent(info, false);
				prestige.PrestigeButton.transform.SetParent(info, false);
				prestige.prestigeRequirmentText.transform.SetParent(info, false);
				// The requirement text's token is set after its move so both its place and its
				// text match the prefab.
				prestige.prestigeRequirmentText.Token = "worldmapuiview.prestigelayout.requirement";

				Transform confirm = prestige.confirmPrestigePanel.transform;
				// The confirm panel holds its buttons and texts so they show and hide with it.
				foreach (Component part in new Component[] { prestige.confirmPrestigeButton, prestige.cancelPrestigeButton, prestige.prestigeConfirmationText, prestige.prestigeConfirmationGlyphs, prestige.prestigeUnlockCostText })
				{
					part.transform.SetParent(confirm, false);
				}
				prestige.prestigeConfirmationText.Token = "worldmapuiview.prestigeconfirmationpanel.text";
				prestige.prestigeConfirmationGlyphs.Token = "worldmapuiview.prestigeconfirmationpanel.glyphs";
				prestige.prestigeUnlockCostText.Token = "worldmapuiview.prestigeconfirmationpanel.unlockcost";
			};

			Engine.Shapes[typeof(OfflineProgressUIView)] = c => ((OfflineProgressUIView)c).AwayTimeText.Token = "offlineprogressuiview.awaytime";
			Engine.Shapes[typeof(OfflineRewardListElemView)] = c => Get<LocalizedTextBase>(c, "earnedLocalizedText").Token = "offlineprogressuiview.earned";
		}

		/// <summary>A nested prefab in place of the shallow copy: its own fields are filled in full.</summary>
		private static T Nested<T>(T shallow) where T : Component
		{
			// Parent and name are read first, because the shallow object is gone once destroyed.
			Transform parent = shallow.transform.parent;
			string name = shallow.name;
			// DestroyImmediate removes the old object at once, unlike Destroy, which waits for the
			// frame's end, so a name or path lookup never meets two objects with the same path.
			Object.DestroyImmediate(shallow.gameObject);
			return Under<T>(parent, name);
		}
	}
}
