
/*
 * Enumerates which aspect of a member a constraint checks and which comparison it applies.
 */
namespace IxroTro.DDLProvider
{
    enum ConstraintMemberEnum
    {
        Length,
        Value
    }

    enum ConstraintMemberOperator
    {
        GreaterThan,
        LessThan,
        GreaterThanOrEqual,
        LessThanOrEqual,
        Equals,
        Not,
        In,
        NotIn
    }
}
