using System;
using System.IO;
using Host;
using UI.Commands;
using UnityEngine;
using World;
using World.Zones;
using World.Zones.Quests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Each test starts the game as the host does, on a fresh engine and a fresh persistent data
	/// folder (which also holds the server stand-in's players).
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly GameHost Host;
		protected readonly string DataPath;

		protected GameTest()
		{
			DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
			Engine.Reset();
			Host = new GameHost(TextWriter.Null);
		}

		/// <summary>Starts the game and waits until a new player is in zone0.</summary>
		protected ZoneController StartInZone0()
		{
			Host.Start();
			Host.Wait(20f);
			return AppContext.Container.GetRegisteredInstance<WorldController>().VisibleZoneController;
		}

		/// <summary>Starts the game and buys zone0's first quest through its quest view.</summary>
		protected void StartAndBuyTheFirstQuest()
		{
			StartInZone0();
			Host.Click("QuestNode0/QuestNodeUIButton");
			Host.Wait(1f);
			Host.Click("selectQuestButtonBase");
			Host.Wait(1f);
		}

		/// <summary>Buys a node's quest as the quest view does, and updates the nodes it unlocks.</summary>
		protected static void Buy(ZoneController zone, QuestNodeModel node)
		{
			new PurchaseQuestCMD(node, node.AvailableQuestModels[0]).Execute();
			new UpdateQuestNodePrereqsCMD(zone, node).Execute();
		}

		/// <summary>Buys every quest of the zone, in order, up to its boss.</summary>
		protected static void BuyAll(ZoneController zone)
		{
			foreach (QuestNodeModel node in zone.ZoneModel.AllQuestNodeModelsInZone) Buy(zone, node);
		}

		public void Dispose()
		{
			Engine.Reset();
			Directory.Delete(DataPath, true);
		}
	}
}
