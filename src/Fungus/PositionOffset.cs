/*
 * Three offsets: None (0), OffsetLeft and OffsetRight.
 */
namespace Fungus
{
    public enum PositionOffset
    {
        None,
        OffsetLeft,
        OffsetRight
    }
}
