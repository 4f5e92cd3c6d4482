/*
 * Two fade modes: Alpha (0) and Color (1).
 */
namespace Fungus
{
    public enum FadeMode
    {
        Alpha,
        Color
    }
}
