/*
 * Interface of seven writer callbacks: input, start, pause, resume, end, glyph and voiceover.
 * Start and voiceover each receive an AudioClip.
 */
using UnityEngine;

namespace Fungus
{
    public interface IWriterListener
    {
        void OnInput();

        void OnStart(AudioClip audioClip);

        void OnPause();

        void OnResume();

        void OnEnd(bool stopAudio);

        void OnGlyph();

        void OnVoiceover(AudioClip voiceOverClip);
    }
}
