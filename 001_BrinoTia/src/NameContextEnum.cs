/*
 * Lists the kinds of named items that the renaming and plural methods of EntityNameTool receive,
 * so an implementation can treat each context differently.
 */
namespace BrinoTia
{
    public enum NameContextEnum
    {
        /// <summary>
        /// No member has an explicit value, so values run from zero in declaration order: EntitySet
        /// is 0 and TypeName is 28, and reordering members changes them.
        /// </summary>
        EntitySet,
        EntityType,
        ScalarMember,
        NavigationProperty,
        Method,
        AssociationRole,
        Association,
        AssociationEndName,
        AssociationFromDBML,
        AssociationSetName,
        Column,
        ColumnName,
        Default,
        ESName,
        ETName,
        Entity,
        ForAssociationProperty,
        ForPropertyColumn,
        FunctionName,
        PRName,
        Procedure,
        Property,
        SPName,
        StoredProcName,
        TableColumnName,
        TableName,
        TableSetName,
        TableType,
        TypeName
    }
}
