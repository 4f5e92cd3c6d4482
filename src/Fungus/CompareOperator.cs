/*
 * Six comparison operators: equality, inequality and four ordering comparisons.
 */
namespace Fungus
{
    public enum CompareOperator
    {
        Equals,
        NotEquals,
        LessThan,
        GreaterThan,
        LessThanOrEquals,
        GreaterThanOrEquals
    }
}
