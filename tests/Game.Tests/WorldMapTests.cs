/*
 * Covers the world map and travel between zones, prestige on zone0, offline progress after a
 * restart or a return to focus, and the end of a timed event. StartWithMap and TravelTo drive the
 * map through clicks. RestartFromASaveAt writes a save stamped at a chosen time, resets the engine
 * and starts a second host, so offline progress is worked out from that stamp. Player and
 * VisibleZoneID look up the container on every read rather than holding a reference.
 */
using System;
using System.IO;
using System.Reflection;
using Host;
using Net.Services.Inventory;
using Net.Services.SaveGame;
using OfflineProgress;
using Player;
using Prestige;
using SaveGame;
using Tutorial;
using UI.WorldMap.ZoneDetails;
using UnityEngine;
using World;
using World.Zones;
using Xunit;

namespace Game.Tests
{
	public class WorldMapTests : GameTest
	{
		[Fact]
		public void TheMapTravelsToZone1AndBack()
		{
			StartWithMap();
			// Granting zk1 is what lets the test travel to zone1; the next test leaves it out.
			AppContext.Container.GetRegisteredInstance<InventoryService>().GrantItem("zk1");
			Host.Wait(2f);

			TravelTo("zone1");
			Assert.Equal("zone1", VisibleZoneID);
			TravelTo("zone0");
			Assert.Equal("zone0", VisibleZoneID);
		}

		[Fact]
		public void AZoneWithoutItsKeyShowsItsConditionAndNoTravel()
		{
			StartWithMap();
			Host.Click("MapButton");
			Host.Click("zone1/button");

			Assert.Contains("Complete quest 4 in Greenvale", Host.Show());
			Assert.False(UnityEngine.Object.FindObjectOfType<ZoneDetailsView>().TravelButton.gameObject.activeSelf);
		}

		[Fact]
		public void APrestigeRaisesZone0sDifficultyForItsCost()
		{
			StartWithMap();
			Player.TutorialProgressData.CompleteStep(TutorialStep.PRESTIGE_OPEN_MAP_30);
			double gold = Player.InventoryModel.GoldCurrencyAmount;
			// The clicks open zone0's details, switch to the prestige tab, pick Stalwart and
			// confirm the purchase.
			foreach (string button in new[] { "MapButton", "zone0/button", "PrestigeTabButton", "Stalwart_SelectPrestigeLevelButton", "PrestigeButton", "confirmPrestigeButton" }) Host.Click(button);

			ZoneModel zone0 = AppContext.Container.GetRegisteredInstance<WorldModel>().GetZoneModelByID("zone0");
			Assert.Equal(PrestigeDifficultyType.Stalwart, zone0.PrestigeDifficultyType);
			// Gold falls by exactly Stalwart's PrestigeLevelUnlockCost.
			Assert.Equal(gold - zone0.PrestigeMultipliersModel.GetMultipliersSetForDifficultyType(PrestigeDifficultyType.Stalwart).PrestigeLevelUnlockCost, Player.InventoryModel.GoldCurrencyAmount);
			Host.Click("TravelButton");
			Host.Wait(2f);
			Assert.Equal("zone0", VisibleZoneID);
		}

		[Fact]
		public void AStartAfterHoursAwayRunsTheMissedTurnsAndShowsTheRewards()
		{
			StartInZone0();
			Host.Click("QuestNode0/QuestNodeUIButton");
			Host.Wait(2f);
			Host.Click("selectQuestButtonBase");
			Host.Wait(5f);
			SaveGameData save;
			// A save three hours old makes the second start apply the missed turns, so the level
			// ends above the saved one.
			GameHost secondStart = RestartFromASaveAt(DateTime.UtcNow.AddHours(-3), out save);

			Assert.Contains("You were away for 3h", secondStart.Show());
			Assert.True(Player.PlayerLevelModel.Level > save.PlayerModelSaveData.Level);
		}

		[Fact]
		public void AStartWithASaveAheadOfTheServersClockShowsNoProgressAndTheCloseButton()
		{
			StartInZone0();
			// A save stamped an hour ahead of the clock gets no offline progress, yet the close
			// button still shows.
			RestartFromASaveAt(DateTime.UtcNow.AddHours(1), out _);

			Assert.False(AppContext.Container.GetRegisteredInstance<WorldModel>().IsApplyingOfflineProgress);
			Assert.True(UnityEngine.Object.FindObjectOfType<OfflineProgressUIView>().CloseViewButton.gameObject.activeSelf);
		}

		[Fact]
		public void OfflineProgressRunsOnlyAfterMoreThan180SecondsAway()
		{
			StartInZone0();
			Host.Click("SaveButon");
			Host.Wait(3f);
			// Losing focus and regaining it at once is well under 180 seconds, so no offline view
			// appears.
			Host.Execute("focus off");
			Host.Execute("focus on");
			Assert.Null(UnityEngine.Object.FindObjectOfType<OfflineProgressUIView>());

			Host.Execute("focus off");
			// Five minutes pass before the player comes back.
			MobileOfflineProgressController offline = AppContext.Container.GetRegisteredInstance<MobileOfflineProgressController>();
			// The private pauseTime field and the save timestamp are both moved 300 seconds back,
			// so the return counts as five minutes away.
			typeof(MobileOfflineProgressController).GetField("pauseTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(offline, DateTime.UtcNow.AddMinutes(-5));
			Player.LastSaveGameData.Timestamp -= 300;
			Host.Execute("focus on");
			Host.Wait(1f);

			Assert.Contains("You were away for 5m", Host.Show());
			// While the offline view is showing, no zone controller is visible.
			Assert.Null(AppContext.Container.GetRegisteredInstance<WorldController>().VisibleZoneController);
		}

		[Fact]
		public void AtTheEventsEndThePlayerOnTheIslandGoesBackToZone0()
		{
			ZoneModel island = Resources.Load<ZoneEditorData>("zone2_ZoneEditorData").ZoneModel;
			// The server clock is offset to 40 seconds before the island event ends, so the end
			// falls within the waits below.
			PlayFab.Server.ClockOffset = new DateTime(island.EventEndYear, island.EventEndMonth, island.EventEndDay).AddSeconds(-40) - DateTime.UtcNow;
			StartWithMap();
			AppContext.Container.GetRegisteredInstance<InventoryService>().GrantItem("zk2");
			Host.Wait(2f);
			TravelTo("zone2");
			Assert.Equal("zone2", VisibleZoneID);

			Host.Wait(30f);

			// Once the event has ended, the player is sent back to zone0.
			Assert.Equal("zone0", VisibleZoneID);
		}

		/// <summary>Saves the game as at that time, then starts it again on a fresh engine.</summary>
		private GameHost RestartFromASaveAt(DateTime savedAt, out SaveGameData save)
		{
			// The save is built from the current world and player but stamped with savedAt.
			save = SaveGameData.FromModels(AppContext.Container.GetRegisteredInstance<WorldController>(), Player, savedAt);
			AppContext.Container.GetRegisteredInstance<SaveGameService>().SaveGame(save);
			Host.Wait(1f);

			Engine.Reset();
			// TextWriter.Null discards the second host's output.
			GameHost secondStart = new GameHost(TextWriter.Null);
			secondStart.Start();
			secondStart.Wait(20f);
			return secondStart;
		}

		private PlayerModel Player
		{
			get { return AppContext.Container.GetRegisteredInstance<PlayerModel>(); }
		}

		private string VisibleZoneID
		{
			get { return AppContext.Container.GetRegisteredInstance<WorldController>().VisibleZoneController.ID; }
		}

		/// <summary>Starts in zone0 with the tutorial past the step that opens the map button.</summary>
		private void StartWithMap()
		{
			StartInZone0();
			Player.TutorialProgressData.CompleteStep(TutorialStep.EQUIP_CARD_9);
		}

		private void TravelTo(string zoneID)
		{
			Host.Click("MapButton");
			Host.Click(zoneID + "/button");
			Host.Click("TravelButton");
			Host.Wait(2f);
		}
	}
}
