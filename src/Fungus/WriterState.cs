/*
 * Five writer states; Invalid is zero, so default values read as Invalid.
 */
namespace Fungus
{
    public enum WriterState
    {
        Invalid,
        Start,
        Pause,
        Resume,
        End
    }
}
