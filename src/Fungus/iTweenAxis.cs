/*
 * Axis choice: None, or one of X, Y and Z.
 */
namespace Fungus
{
    public enum iTweenAxis
    {
        None,
        X,
        Y,
        Z
    }
}
