namespace BrinoTia
{
    /// <summary>
    /// Tells hooks where a name appears, so one plugin can treat sets, types and members
    /// differently.
    /// </summary>
    public enum NameContextEnum
    {
        EntitySet,
        EntityType,
        ScalarMember,
        NavigationProperty,
        Method,
        AssociationRole
    }
}
