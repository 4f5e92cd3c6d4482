/*
 * Internal interface whose UpdateToVersion takes old and new version numbers.
 */
namespace Fungus
{
    interface IUpdateable
    {
        void UpdateToVersion(int oldVersion, int newVersion);
    }
}
