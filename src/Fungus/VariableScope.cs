/*
 * Two variable scopes: Private (0) and Public (1).
 */
namespace Fungus
{
    public enum VariableScope
    {
        Private,
        Public
    }
}
