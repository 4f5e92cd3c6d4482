/*
 * Keeps the game's audio state on top of MasterAudio as static fields: music and effect mute flags
 * saved in PlayerPrefs, a stack of music tracks whose top entry is what plays, a single looping
 * effect, and the sound group whose bus is currently open. OnLoadSoundSettings reads the saved
 * flags and applies them through the same setters the UI uses. The Play*Music methods push a track
 * and StopMusic pops one, so leaving a nested place brings back the outer music.
 * ActivateSoundGroup opens one location bus and mutes the others, and SetSoundEffectsMuted relies
 * on the group it records to know which bus to reopen.
 */
using DarkTonic.MasterAudio;
using Prestige;
using System.Collections.Generic;
using UI;
using UnityEngine;

namespace Sounds
{
    public static class SoundController
    {
        /// <summary>
        /// Change these through SetMusicMuted and SetSoundEffectsMuted so the buses and PlayerPrefs
        /// follow. Both start false, and the setters return early on an unchanged value, so loading
        /// a stored 0 has no effect.
        /// </summary>
        public static bool MusicMuted = false;
        public static bool SoundEffectsMuted = false;
        /// <summary>
        /// The top entry is the track that should play. For example, after City and then Vault are
        /// pushed, StopMusic pops Vault and plays City again.
        /// </summary>
        private static Stack<MusicTracks> musicTrackStack = new Stack<MusicTracks>();
        /// <summary>
        /// Handle of the one looping effect that can be stopped; null means none is playing.
        /// </summary>
        private static PlaySoundResult loopingSound = null;
        private const string PREFS_MUSIC_KEY = "MusicMuted";
        private const string PREFS_SOUND_EFECTS_KEY = "SoundEffectsMuted";
        /// <summary>
        /// Set by ActivateSoundGroup and reset to DEFAULT by DeactivateSoundGroup. Unmuting effects
        /// reopens only this group's bus.
        /// </summary>
        private static SoundGroup activeSoundGroup = SoundGroup.DEFAULT;

        public static void OnLoadSoundSettings()
        {
            // A missing key reads as 0, which means not muted.
            bool musicMuted = PlayerPrefs.GetInt(PREFS_MUSIC_KEY, 0) == 1;
            bool soundEffectsMuted = PlayerPrefs.GetInt(PREFS_SOUND_EFECTS_KEY, 0) == 1;
                       
            SetMusicMuted(musicMuted);
            SetSoundEffectsMuted(soundEffectsMuted);
        }

        public static void ClearMusicStack()
        {
            musicTrackStack.Clear();
        }

        public static void SetSoundEffectsMuted(bool muted)
        {
            // An unchanged value touches no bus and writes nothing to PlayerPrefs.
            if (SoundEffectsMuted == muted)
            {
                return;
            }
            SoundEffectsMuted = muted;
            if (SoundEffectsMuted)
            {
                // Muting closes all seven location buses plus Static.
                MasterAudio.MuteBus("CardCastle");
                MasterAudio.MuteBus("Vault");
                MasterAudio.MuteBus("City");
                MasterAudio.MuteBus("Forge");
                MasterAudio.MuteBus("GuildianRuins");
                MasterAudio.MuteBus("Zone");
                MasterAudio.MuteBus("WorldMap");
                MasterAudio.MuteBus("Static");
            }
            else
            {
                // Only the active group's bus is reopened, because the other location buses should
                // stay muted as ActivateSoundGroup left them. With DEFAULT no case matches, so
                // only Static returns.
                switch (activeSoundGroup)
                {
                    case SoundGroup.CardCastle:
                        MasterAudio.UnmuteBus("CardCastle", true);
                        break;
                    case SoundGroup.Vault:
                        MasterAudio.UnmuteBus("Vault", true);
                        break;
                    case SoundGroup.City:
                        MasterAudio.UnmuteBus("City", true);
                        break;
                    case SoundGroup.Forge:
                        MasterAudio.UnmuteBus("Forge", true);
                        break;
                    case SoundGroup.GuildianRuins:
                        MasterAudio.UnmuteBus("GuildianRuins", true);
                        break;
                    case SoundGroup.Zone:
                        MasterAudio.UnmuteBus("Zone", true);
                        break;
                    case SoundGroup.WorldMap:
                        MasterAudio.UnmuteBus("WorldMap", true);
                        break;
                }
                MasterAudio.UnmuteBus("Static", true);
            }
            // The flag is saved after the buses are updated, so it holds the value just applied.
            PlayerPrefs.SetInt(PREFS_SOUND_EFECTS_KEY, SoundEffectsMuted ? 1 : 0);
        }

        public static void SetMusicMuted(bool muted)
        {
            if (MusicMuted == muted)
            {
                return;
            }
            MusicMuted = muted;
            if (MusicMuted)
            {
                // The playlist volume fades to 0 and the playlist keeps going. The track stack is
                // left unchanged so unmuting can resume the current track.
                MasterAudio.FadePlaylistToVolume(0, 0.01f);
            }
            else
            {
                // Volume is raised only when a track is on the stack. With an empty stack
                // PlayMusicTrack also does nothing, and the volume stays at 0 until a Play*Music
                // call fades it up.
                if (musicTrackStack.Count > 0)
                {
                    MasterAudio.FadePlaylistToVolume(1, 0.01f);
                }
                // Starts the top track again now that it can be heard.
                PlayMusicTrack();
            }
            PlayerPrefs.SetInt(PREFS_MUSIC_KEY, MusicMuted ? 1 : 0);
        }

        public static void ActivateSoundGroup(SoundGroup soundGroup)
        {
            // Each case unmutes its own bus and mutes the other six location buses. The Static bus
            // is never touched here.
            switch (soundGroup)
            {
                case SoundGroup.City:
                    MasterAudio.UnmuteBus("City", true);
                    MasterAudio.MuteBus("GuildianRuins");
                    MasterAudio.MuteBus("Vault");
                    MasterAudio.MuteBus("CardCastle");
                    MasterAudio.MuteBus("Zone");
                    MasterAudio.MuteBus("WorldMap");
                    MasterAudio.MuteBus("Forge");
                    break;
                case SoundGroup.Vault:
                    MasterAudio.UnmuteBus("Vault", true);
                    MasterAudio.MuteBus("GuildianRuins");
                    MasterAudio.MuteBus("CardCastle");
                    MasterAudio.MuteBus("Zone");
                    MasterAudio.MuteBus("City");
                    MasterAudio.MuteBus("WorldMap");
                    MasterAudio.MuteBus("Forge");
                    break;
                case SoundGroup.Forge:
                    MasterAudio.UnmuteBus("Forge", true);
                    MasterAudio.MuteBus("GuildianRuins");
                    MasterAudio.MuteBus("Vault");
                    MasterAudio.MuteBus("CardCastle");
                    MasterAudio.MuteBus("Zone");
                    MasterAudio.MuteBus("City");
                    MasterAudio.MuteBus("WorldMap");
                    break;
                case SoundGroup.GuildianRuins:
                    // The GuildianRuins bus is unmuted here and muted by every other group.
                    MasterAudio.UnmuteBus("GuildianRuins", true);
                    MasterAudio.MuteBus("Forge");
                    MasterAudio.MuteBus("Vault");
                    MasterAudio.MuteBus("CardCastle");
                    MasterAudio.MuteBus("Zone");
                    MasterAudio.MuteBus("City");
                    MasterAudio.MuteBus("WorldMap");
                    break;
                case SoundGroup.CardCastle:
                    MasterAudio.UnmuteBus("CardCastle", true);
                    MasterAudio.MuteBus("GuildianRuins");
                    MasterAudio.MuteBus("Vault");
                    MasterAudio.MuteBus("Zone");
                    MasterAudio.MuteBus("City");
                    MasterAudio.MuteBus("WorldMap");
                    MasterAudio.MuteBus("Forge");
                    break;
                case SoundGroup.Zone:
                    MasterAudio.UnmuteBus("Zone", true);
                    MasterAudio.MuteBus("GuildianRuins");
                    MasterAudio.MuteBus("Vault");
                    MasterAudio.MuteBus("CardCastle");
                    MasterAudio.MuteBus("City");
                    MasterAudio.MuteBus("WorldMap");
                    MasterAudio.MuteBus("Forge");
                    break;
                case SoundGroup.WorldMap:
                    MasterAudio.UnmuteBus("WorldMap", true);
                    MasterAudio.MuteBus("GuildianRuins");
                    MasterAudio.MuteBus("Vault");
                    MasterAudio.MuteBus("Zone");
                    MasterAudio.MuteBus("City");
                    MasterAudio.MuteBus("CardCastle");
                    MasterAudio.MuteBus("Forge");
                    break;
            }
            // With effects muted, the bus that was just opened is closed again.
            // DeactivateSoundGroup resets activeSoundGroup to DEFAULT, so the next line must run
            // after it to keep the group recorded for a later unmute.
            if (SoundEffectsMuted)
            {
                DeactivateSoundGroup(soundGroup);
            }
            activeSoundGroup = soundGroup;
        }

        public static void DeactivateSoundGroup(SoundGroup soundGroup)
        {
            // Mutes only the named group's bus and leaves the other buses as they are.
            switch (soundGroup)
            {
                case SoundGroup.Vault:
                    MasterAudio.MuteBus("Vault");
                    break;
                case SoundGroup.Forge:
                    MasterAudio.MuteBus("Forge");
                    break;
                case SoundGroup.GuildianRuins:
                    MasterAudio.MuteBus("GuildianRuins");
                    break;
                case SoundGroup.CardCastle:
                    MasterAudio.MuteBus("CardCastle");
                    break;
                case SoundGroup.Zone:
                    MasterAudio.MuteBus("Zone");
                    break;
                case SoundGroup.City:
                    MasterAudio.MuteBus("City");
                    break;
                case SoundGroup.WorldMap:
                    MasterAudio.MuteBus("WorldMap");
                    break;
            }
            activeSoundGroup = SoundGroup.DEFAULT;
        }

        public static void PlaySoundClip(string soundClipName)
        {
            // Effects requested while muted are dropped and not queued.
            if (SoundEffectsMuted)
            {
                return;
            }
            MasterAudio.PlaySoundAndForget(soundClipName);
        }

        public static void PlayLoopingSound(string soundClipName)
        {
            if (SoundEffectsMuted)
            {
                return;
            }
            // A second loop is refused with a warning while one is running. StopLoopingSound must
            // be called before a new loop can start.
            if (loopingSound != null)
            {
                Debug.LogWarning("You can only play one looping sound effect at a time");
                return;
            }
            // The result is kept so StopLoopingSound can stop this exact playing variation.
            loopingSound = MasterAudio.PlaySound(soundClipName);
        }

        public static void StopLoopingSound()
        {
            if (loopingSound != null)
            {
                loopingSound.ActingVariation.Stop(false);
                // Clearing the handle allows PlayLoopingSound to start a new loop.
                loopingSound = null;
            }
        }

        private static void PlayMusicTrack()
        {
            if(musicTrackStack.Count > 0)
            {
                // Peek reads the top track without removing it. Each track maps to a playlist clip
                // name, and GuildianRuins uses the clip "Ruins".
                switch (musicTrackStack.Peek())
                {
                    case MusicTracks.ZoneNormal:
                        MasterAudio.TriggerPlaylistClip("ZoneNormal");
                        break;
                    case MusicTracks.ZoneStalwart:
                        MasterAudio.TriggerPlaylistClip("ZoneStalwart");
                        break;
                    case MusicTracks.ZoneHardy:
                        MasterAudio.TriggerPlaylistClip("ZoneHardy");
                        break;
                    case MusicTracks.ZoneBrawny:
                        MasterAudio.TriggerPlaylistClip("ZoneBrawny");
                        break;
                    case MusicTracks.ZoneMighty:
                        MasterAudio.TriggerPlaylistClip("ZoneMighty");
                        break;
                    case MusicTracks.ZoneSupreme:
                        MasterAudio.TriggerPlaylistClip("ZoneSupreme");
                        break;
                    case MusicTracks.Vault:
                        MasterAudio.TriggerPlaylistClip("Vault");
                        break;
                    case MusicTracks.Forge:
                        MasterAudio.TriggerPlaylistClip("Forge");
                        break;
                    case MusicTracks.GuildianRuins:
                        MasterAudio.TriggerPlaylistClip("Ruins");
                        break;
                    case MusicTracks.City:
                        MasterAudio.TriggerPlaylistClip("City");
                        break;
                }
            }
        }

        public static void PlayZoneMusic(PrestigeDifficultyType prestigeDifficultyType)
        {
            MusicTracks track;
            // Any difficulty not listed falls back to the Normal zone track.
            switch (prestigeDifficultyType)
            {
                case PrestigeDifficultyType.Normal:
                    track = MusicTracks.ZoneNormal;
                    break;
                case PrestigeDifficultyType.Stalwart:
                    track = MusicTracks.ZoneStalwart;
                    break;
                case PrestigeDifficultyType.Hardy:
                    track = MusicTracks.ZoneHardy;
                    break;
                case PrestigeDifficultyType.Brawny:
                    track = MusicTracks.ZoneBrawny;
                    break;
                case PrestigeDifficultyType.Mighty:
                    track = MusicTracks.ZoneMighty;
                    break;
                case PrestigeDifficultyType.Supreme:
                    track = MusicTracks.ZoneSupreme;
                    break;
                default:
                    track = MusicTracks.ZoneNormal;
                    break;
            }
            // Pushed before playing so PlayMusicTrack picks this track from the top of the stack.
            musicTrackStack.Push(track);

            // The volume is raised over 0.2 s only when music is unmuted. The clip is still
            // triggered while muted, at the faded-out volume, and the stack stays correct for a
            // later unmute.
            if (!MusicMuted)
            {
                MasterAudio.FadePlaylistToVolume(1, 0.2f);
            }
            PlayMusicTrack();
        }

        public static void PlayVaultMusic()
        {
            // Same push, fade and play sequence as PlayZoneMusic, using the Vault track.
            musicTrackStack.Push(MusicTracks.Vault);
            
            if (!MusicMuted)
            {
                MasterAudio.FadePlaylistToVolume(1, 0.2f);
            }
            PlayMusicTrack();
        }

        public static void PlayForgeMusic()
        {
            // Same sequence as the other Play*Music methods, using the Forge track.
            musicTrackStack.Push(MusicTracks.Forge);
            
            if (!MusicMuted)
            {
                MasterAudio.FadePlaylistToVolume(1, 0.2f);
            }
            PlayMusicTrack();
        }

        public static void PlayMusicGuildianRuins()
        {
            // Same sequence as the other Play*Music methods; this track plays the "Ruins" clip.
            musicTrackStack.Push(MusicTracks.GuildianRuins);

            if (!MusicMuted)
            {
                MasterAudio.FadePlaylistToVolume(1, 0.2f);
            }
            PlayMusicTrack();
        }

        public static void PlayCityMusic()
        {
            // Same sequence as the other Play*Music methods, using the City track.
            musicTrackStack.Push(MusicTracks.City);
            
            if (!MusicMuted)
            {
                MasterAudio.FadePlaylistToVolume(1, 0.2f);
            }
            PlayMusicTrack();
        }

        public static void StopMusic()
        {
            // Calling this with an empty stack does nothing.
            if (musicTrackStack.Count == 0)
            {
                return;
            }

            musicTrackStack.Pop();

            // When an outer track remains, it is played again at the current volume, with no fade.
            if (musicTrackStack.Count > 0)
            {
                PlayMusicTrack();
                return;
            }

            // Once the stack is empty, the music fades out over 0.2 s unless it is already muted.
            if (!MusicMuted)
            {
                MasterAudio.FadePlaylistToVolume(0, 0.2f);
            }
        }
    }
}
