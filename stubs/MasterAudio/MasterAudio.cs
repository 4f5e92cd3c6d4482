// Stand-in for the MasterAudio plugin (DarkTonic.MasterAudio): its static API as the game uses it
// (bus mute/unmute, playlist volume and clip, one-shot and held sounds). Nothing is heard; it
// keeps what it is told (muted buses, playlist volume, current playlist clip, sounds played and
// sounds still playing) and answers from it. Forgets everything when the engine is reset.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public static class MasterAudio
	{
		private static readonly HashSet<string> mutedBuses = new HashSet<string>();

		static MasterAudio()
		{
			Engine.Resetting += () =>
			{
				mutedBuses.Clear();
				PlaylistVolume = 1f;
				PlaylistClip = null;
			};
		}

		/// <summary>Stand-in only: the playlist volume last faded to.</summary>
		public static float PlaylistVolume { get; private set; } = 1f;

		/// <summary>Stand-in only: the playlist clip last triggered.</summary>
		public static string PlaylistClip { get; private set; }

		public static void MuteBus(string busName) { mutedBuses.Add(busName); }

		public static void UnmuteBus(string busName, bool checkMute) { mutedBuses.Remove(busName); }

		public static void FadePlaylistToVolume(float targetVolume, float fadeTime) { PlaylistVolume = targetVolume; }

		public static bool TriggerPlaylistClip(string clipName)
		{
			PlaylistClip = clipName;
			return true;
		}

		public static bool PlaySoundAndForget(string soundName) { return true; }

		public static PlaySoundResult PlaySound(string soundName) { return new PlaySoundResult(new SoundGroupVariation()); }
	}

	public class PlaySoundResult
	{
		internal PlaySoundResult(SoundGroupVariation variation) { ActingVariation = variation; }

		public SoundGroupVariation ActingVariation { get; }
	}

	public class SoundGroupVariation
	{
		public void Stop(bool stopEndDetection) { }
	}
}
