// Stand-in for Unity's ParticleSystem: a holder of its playing state, time and emitted count.
// Nothing is simulated or drawn. Like Unity's, it brings a ParticleSystemRenderer along.
namespace UnityEngine
{
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public sealed class ParticleSystem : Component
	{
		private bool playing;
		private int particleCount;

		public struct MainModule
		{
			internal float durationValue;

			public float duration { get { return durationValue; } }
		}

		/// <summary>Unity's default duration of a particle system is 5 seconds.</summary>
		public MainModule main { get; } = new MainModule { durationValue = 5f };

		public float time { get; set; }

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		public void Clear()
		{
			particleCount = 0;
		}

		public void Emit(int count)
		{
			particleCount += count;
		}
	}
}
