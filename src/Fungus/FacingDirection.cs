/*
 * Three facing options; None is zero, the field default.
 */
namespace Fungus
{
    public enum FacingDirection
    {
        None,
        Left,
        Right
    }
}
