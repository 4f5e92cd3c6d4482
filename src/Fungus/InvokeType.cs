/*
 * Static, plus four Dynamic variants for boolean, integer, float and string.
 */
namespace Fungus
{
    public enum InvokeType
    {
        Static,
        DynamicBoolean,
        DynamicInteger,
        DynamicFloat,
        DynamicString
    }
}
