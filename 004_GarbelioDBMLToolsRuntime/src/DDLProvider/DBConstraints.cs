namespace Garbelio.DBMLTools.Runtime.DDLProvider
{
    /// <summary>
    /// Specified if a constraint applies to the entire table or specific columns
    /// </summary>
    enum ConstraintMemberEnum
    {
        Length,
        Value
    }
    /// <summary>
    /// Specifies an operator to be used to evalute the validity of a value. Value is written on the right side of the statement
    /// </summary>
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
