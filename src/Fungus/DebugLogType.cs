/*
 * Three log severity levels: Info, Warning and Error, in order.
 */
namespace Fungus
{
    public enum DebugLogType
    {
        Info,
        Warning,
        Error
    }
}
