/*
 * Two audio options: Beeps (0) or SoundEffect (1).
 */
namespace Fungus
{
    public enum AudioMode
    {
        Beeps,
        SoundEffect
    }
}
