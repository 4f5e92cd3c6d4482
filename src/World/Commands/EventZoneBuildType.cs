/*
 * Two event zone build choices: Minimum is zero and Maximum is one.
 */
namespace World.Commands
{
    public enum EventZoneBuildType
    {
        Minimum,
        Maximum,
    }
}
