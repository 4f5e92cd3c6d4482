/*
 * Four text color modes, with Default as zero.
 */
namespace Fungus
{
    public enum TextColor
    {
        Default,
        SetVisible,
        SetAlpha,
        SetColor
    }
}
