/*
 * Declares enumerations for EDMX format, naming basis, pluralization, regular-expression use and
 * database server version, and, in the DDLProvider sub-namespace, constraint members and
 * comparison operators.
 */
namespace DradeTec
{
    internal enum EDMXVersionEnum
    {
        Unknown,
        EDMX2008,
        EDMX2010,
    }

    public enum NameBaseEnum
    {
        Unknown,
        DBObject,
        CurrentName,
    }
    
    public enum PluralizationType
    {
        Unknown,
        None,
        Pluralize,
        Singularize,
    }

    public enum RegExUsage
    {
        Unknown,
        NoRegex,
        InsteadOfRules,
        BeforeRules,
        AfterRules,
    }

    internal enum DBServerVersion
    {
        /// <summary>
        /// Unknown is 0, the default of an unset value; the other members carry explicit numbers
        /// rather than sequential ones.
        /// </summary>
        Unknown = 0,
        SQL2000 = 8,
        SQL2005 = 9,
        SQL2008 = 10,
    }

    namespace DDLProvider
    {
        internal enum ConstraintMemberEnum
        {
            Length,
            Value
        }

        internal enum ConstraintMemberOperator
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
}
