using System;
using System.IO;
using Host;
using UnityEngine;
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

		public void Dispose()
		{
			Engine.Reset();
			Directory.Delete(DataPath, true);
		}
	}
}
