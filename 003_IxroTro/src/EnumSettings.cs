namespace IxroTro
{
    /// <summary>
    /// Enumeration used to specify the way in which regular expression name translation should be applied
    /// </summary>
    public enum RegExUsage
    {
        /// <summary>
        /// Unknown is 0, so an unset or default value never selects a real mode.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Do not use Regex translation - apply normal pluralization and name refinement rules
        /// </summary>
        NoRegex,
        /// <summary>
        /// Apply Regex translation only - do not apply any pluralization or name refinement rules
        /// </summary>
        InsteadOfRules,
        /// <summary>
        /// Perform Regex translation and THEN pluralize and apply other time rules
        /// </summary>
        BeforeRules,
        /// <summary>
        /// Apply Regex translation after pluralisatin and other time name rules
        /// </summary>
        AfterRules
    }

    /// <summary>
    /// Enumeration used to specify the default name base to be used
    /// </summary>
    public enum NameBaseEnum
    {
        /// <summary>
        /// Zero is reserved for Unknown so that a default value is distinguishable from an explicit
        /// choice.
        /// </summary>
        Unknown = 0,
        DBObject,
        CurrentName
    }

    internal enum EDMXVersionEnum
    {
        Unknown      = 0,
        EDMX2008 = 1,
        EDMX2010 = 2,
        EDMX2012 = 3
    }

    public enum PluralizationType
    {
        /// <summary>
        /// As with the other enums, zero means not set rather than None.
        /// </summary>
        Unknown = 0,
        None,
        Pluralize,
        Singularize
    }

    public enum TableNameOptionEnum
    {
        /// <summary>
        /// Has no Unknown member, so the default value is EntitySetName.
        /// </summary>
        EntitySetName,
        EntityTypeName
    }
}
