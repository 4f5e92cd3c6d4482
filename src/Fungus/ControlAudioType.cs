/*
 * Five audio actions: play once or looped, pause, stop, change volume.
 */
namespace Fungus
{
    public enum ControlAudioType
    {
        PlayOnce,
        PlayLoop,
        PauseLoop,
        StopLoop,
        ChangeVolume
    }
}
