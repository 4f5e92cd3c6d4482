/*
 * Six set operations: assign, negate and four arithmetic ones.
 */
namespace Fungus
{
    public enum SetOperator
    {
        Assign,
        Negate,
        Add,
        Subtract,
        Multiply,
        Divide
    }
}
