/*
 * Pushes database objects that are checked in the database tree into the EDMX storage model, and
 * adds checked model nodes to the comparison ignore lists. Each button handler runs its work and
 * then calls Recompare, so the trees show the effect of the change. UpdateSSDLFromDB sends tables
 * and views, then foreign keys, then procedures through separate add-or-update helpers. The
 * helpers share EDMXFile.StorageModel, _compareOptions and the log. Each helper catches its own
 * exceptions, so one failing object is reported and logged while the rest of the batch goes on.
 */
using EnvDTE;
using EnvDTE80;
using HDT = IxroTro;
using IxroTro.DDLProvider;
using GarbelioEDMXTools;
using Microsoft.VisualStudio.CommandBars;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Linq;
using System.Windows.Forms;


namespace IxroTro
{
    internal partial class EDMXModelComparerDialog : Form
    {
        //Events
        #region Error/status updated
        internal event EventHandler<DDLEventArgs> DDLUpdated
        {
            // Subscriptions are forwarded to the DDLUpdatedHandlers delegate, so raising it reaches
            // every handler attached through DDLUpdated.
            add { DDLUpdatedHandlers += value; }
            // Detaching removes the handler from the same DDLUpdatedHandlers delegate that add
            // combined it into.
            remove { DDLUpdatedHandlers -= value; }
        }
        #endregion

        //EventHandlers
        #region
        private void btnCSDLIgnore_Click(object sender, EventArgs e)
        {
            // The checked nodes are added to the ignore lists before Recompare runs, so the new
            // comparison already leaves those items out.
            try
            {
                // Only the CSDL tree is walked, and its entries go into the CSDL section of the
                // compare options.
                AddToIgnoreLists(_compareOptions.CSDL, tvwCSDL.Nodes);
                Recompare();
            }
            catch (Exception ex) { ReportError(ex); }
        }
        /// <summary>
        /// Walks the tree depth first and adds an ignore entry for each checked node, keyed by the
        /// FullName of the model object in its Tag. The Tag type decides which list the entry goes
        /// to. For example, a checked entity-set/entity-type pair adds one entry to
        /// IgnoreEntitySets and one to IgnoreEntityTypes.
        /// </summary>
        private void AddToIgnoreLists(CSDLCompareOptions csdlCompareOptions, TreeNodeCollection treeNodeCollection)
        {
            foreach (TreeNode node in treeNodeCollection)
            {
                // Nodes without a Tag are skipped, but their children are still visited by the
                // recursive call below.
                if (node.Checked && node.Tag != null)
                {
                    if (node.Tag is ModelEntitySet)
                    { csdlCompareOptions.IgnoreEntitySets.Add(new IgnoreItem(true, ((ModelEntitySet)node.Tag).FullName)); }
                    else if (node.Tag is ModelEntityType)
                    { csdlCompareOptions.IgnoreEntityTypes.Add(new IgnoreItem(true, ((ModelEntityType)node.Tag).FullName)); }
                    else if (node.Tag is Tuple<ModelEntitySet, ModelEntityType>)
                    { csdlCompareOptions.IgnoreEntitySets.Add(new IgnoreItem(true, ((Tuple<ModelEntitySet, ModelEntityType>)node.Tag).Item1.FullName));
                        // A pair node ignores both the entity set and its entity type together.
                        csdlCompareOptions.IgnoreEntityTypes.Add(new IgnoreItem(true, ((Tuple<ModelEntitySet, ModelEntityType>)node.Tag).Item2.FullName));
                    }
                    else if (node.Tag is ModelAssociationSet)
                    { csdlCompareOptions.IgnoreAssociations.Add(new IgnoreItem(true, ((ModelAssociationSet)node.Tag).FullName)); }
                    else if (node.Tag is ModelMemberProperty)
                    { csdlCompareOptions.IgnoreMembers.Add(new IgnoreItem(true, ((ModelMemberProperty)node.Tag).FullName));}
                    else if (node.Tag is Tuple<ModelMemberProperty, StoreMemberProperty>)
                    { csdlCompareOptions.IgnoreMembers.Add(new IgnoreItem(true, ((Tuple<ModelMemberProperty, StoreMemberProperty>)node.Tag).Item1.FullName)); }
                }
                // Children are visited whether or not the parent is checked, so a checked child
                // under an unchecked parent is still ignored.
                AddToIgnoreLists(csdlCompareOptions, node.Nodes);
            }
        }
        /// <summary>
        /// Updates the storage model from the selected database objects, then compares again.
        /// </summary>
        private void btnDBUpdateModel_Click(object sender, EventArgs e)
        {
            try
            {
                // The wait cursor and progress dialog are undone in the finally block, so they are
                // cleared even when the update throws.
                Application.UseWaitCursor = true;
                ShowProgressDialog();
                // Each helper called from here catches its own errors, so an exception that
                // reaches the catch below comes from the selection walk or from Recompare.
                UpdateSSDLFromDB();

                Recompare();
            }
            catch (Exception ex) { ReportError(ex); }
            finally { HideProgressDialog(); Application.UseWaitCursor = false; }
        }
        /// <summary>
        /// Collects the checked database objects as families: Item1 is the status, Item2 is the
        /// object, and Item3 holds its children, such as columns or parameters.
        /// </summary>
        private void UpdateSSDLFromDB()
        {
            // The walk starts at depth 0 with an empty parent name, which covers the whole
            // database tree.
            List<Tuple<ObjectStatusEnum, object, List<object>>> dbObjectFamilies = GetSelectedDBObjects(tvwDatabase.Nodes, 0, string.Empty);

            #region Add/update tables/views, and their columns in the SSDL
            // Tables and views go first, so their entity sets and entity types exist before the
            // foreign-key pass looks them up.
            foreach (Tuple<ObjectStatusEnum, object, List<object>> family in dbObjectFamilies.Where((o) => o.Item2 is DBTable))
            {
                AddOrUpdateTableToSSDL((DBTable)family.Item2, family.Item3);
            }
            #endregion
            #region Add/update associations for foreign keys in the SSDL
            // A foreign key is added only if both of its tables are found as entity sets in the
            // storage model at this point.
            foreach (Tuple<ObjectStatusEnum, object, List<object>> family in dbObjectFamilies.Where((o) => o.Item2 is DBForeignKey))
            {
                AddOrUpdateFKConstraintInSSDL((DBForeignKey)family.Item2);
            }
            #endregion

            #region Add/update stored procedures
            // The children of a procedure family are cast to DBProcedureParameter, so that family
            // must hold only parameters.
            foreach (Tuple<ObjectStatusEnum, object, List<object>> family in dbObjectFamilies.Where((o) => o.Item2 is DBProcedure))
            {
                AddOrUpdateProcToSSDL((DBProcedure)family.Item2, family.Item3.Cast<DBProcedureParameter>().ToList());
            }
            #endregion
        }
        /// <summary>
        /// Finds the store function by schema and function name, or creates it, then rewrites its
        /// attributes and its whole parameter list from the database procedure.
        /// </summary>
        private void AddOrUpdateProcToSSDL(DBProcedure dbProcedure, List<DBProcedureParameter> parameters)
        {
            try
            {
                // The schema is matched ignoring case, but FunctionName is matched with the
                // default ordinal comparison, so names that differ only in case count as different
                // functions.
                StoreFunction sf = EDMXFile.StorageModel.Functions.FirstOrDefault((f) => f.Schema.Equals(dbProcedure.SchemaName, StringComparison.InvariantCultureIgnoreCase)
                    && f.FunctionName.Equals(dbProcedure.ProcedureName));

                if (sf == null)
                {
                    // A new function whose object type is one of these three codes is refused,
                    // logged and not added. A matching function that already exists skips this
                    // check and is updated.
                    switch (dbProcedure.ObjectType)
                    {
                        case "TF":
                        case "FT":
                        case "IF":
                            {
                                // After three such message boxes in a batch, further refusals are
                                // only written to the log.
                                if (_tvfMessageCount < 3)
                                {
                                    MessageBox.Show("Table valued function " + dbProcedure.QualifiedName + " can not be added to the model. TVFs are not currently supported by Entity Framework.");
                                    _tvfMessageCount++;
                                }
                                WriteLog("Table-valued function " + dbProcedure.QualifiedName + " could not be added to the storage model due to a function signature not supported by Entity Framework v4\r\n  - see http://social.msdn.microsoft.com/Forums/en/adodotnetentityframework/thread/364c1d72-54e3-49c0-b82d-4ff0bcf82508");
                                return;
                             }
                    }

                    string functionName = (dbProcedure.ProcedureName);
                    int suffix = 1;
                    // The element Name has to be unique even when the same procedure name exists
                    // in another schema. For example, if "GetOrders" is taken, the loop tries
                    // "GetOrders1", then "GetOrders2", until one is free.
                    while (EDMXFile.StorageModel.Functions.Any((fn) => fn.Name.Equals(functionName)))
                    {
                        functionName = dbProcedure.ProcedureName + suffix.ToString();
                        suffix++;
                    }
                    sf = EDMXFile.StorageModel.AddFunction(functionName);
                    WriteLog("Added procedure/function " + dbProcedure.QualifiedName + " to storage model");
                }
                else { WriteLog("Updated procedure/function " + dbProcedure.QualifiedName + " signature in storage model"); }

                // sf can only be null here if AddFunction returned null, since the
                // existing-function path already has a value.
                if (sf != null)
                {
                    sf.Schema = dbProcedure.SchemaName;
                    // FunctionName keeps the real procedure name even when the element Name got a
                    // numeric suffix.
                    sf.FunctionName = dbProcedure.ProcedureName;
                    sf.IsComposable = dbProcedure.IsComposable;
                    sf.BuiltIn = dbProcedure.IsMSShipped;
                    // A function is niladic when the procedure has no parameters other than the
                    // return value. This uses dbProcedure.Parameters, while the loop below uses
                    // the passed-in list.
                    sf.NiladicFunction = !dbProcedure.Parameters.Where((p) => !p.IsReturnValue).Any();
                    sf.ParameterTypeSemantics = ParameterTypeSemanticsEnum.ExactMatchOnly;

                    // A return type is recorded only for composable functions that report one.
                    // Every other case clears it.
                    if (dbProcedure.IsComposable && !string.IsNullOrEmpty(dbProcedure.ReturnType))
                    { sf.ReturnType = dbProcedure.ReturnType; }
                    else { sf.ReturnType = null; }

                    // The parameters are cleared and rebuilt, so parameters that were dropped in
                    // the database also leave the model.
                    sf.ClearParameters();
                    // Return-value parameters are left out of the signature. The rest are added
                    // with their ParameterID as the ordinal.
                    foreach (DBProcedureParameter p in parameters.Where((p) => !p.IsReturnValue))
                    {
                        StoreFunctionParameter sfp = sf.AddParameter(p.EscapedParamName, p.TypeName, p.ParameterID);
                        // Length, precision and scale are copied only when the database type uses
                        // them.
                        if (p.MaxLengthApplies) { sfp.MaxLength = (int)p.MaxLength; }
                        if (p.PrecisionScaleApplies) { sfp.Precision = (int)p.Precision; sfp.Scale = (int)p.Scale; }

                        WriteLog("  " + sfp.Name + " " + sfp.DataTypeDescription);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is shown and also logged with the full exception text. Later objects
                // in the batch are still processed.
                ReportError(ex);
                WriteLog("Failed to add storage model procedure for " + dbProcedure.DisplayName + " to the model due to an unexpected error: " + ex.ToString());
            }
        }
        /// <summary>
        /// Rebuilds the store association for a foreign key. It removes any association with the
        /// same constraint name, resolves both tables and every column pair, derives the
        /// multiplicities, then adds the new association.
        /// </summary>
        private void AddOrUpdateFKConstraintInSSDL(DBForeignKey dbForeignKey)
        {
            try
            {
                //remove previous association. (unlike columns, associations are recreated, to make sure they're always
                //added following any freshly added tables, and end-aligned with regard to ReferentialConstraint property name order
                StoreAssociationSet existingAssociationSet = EDMXFile.StorageModel.AssociationSets
                                                            .FirstOrDefault((a) => a.Name.Equals(dbForeignKey.ConstraintName, StringComparison.InvariantCulture));

                // Removal happens before the lookups below, so any early return leaves this
                // constraint with no association in the model.
                if (existingAssociationSet != null)
                { existingAssociationSet.Remove(); WriteLog("Removed existing store association " + existingAssociationSet.Name + " due to differences with the database foreign key " + dbForeignKey.ConstraintName); }

                // The dependent side is the foreign key's parent table. Schema and table name are
                // both matched ignoring case.
                StoreEntitySet dependentES = (EDMXFile.StorageModel.EntitySets
                           .Where((ea) => ea.Schema.Equals(dbForeignKey.ParentSchema, StringComparison.InvariantCultureIgnoreCase) && ea.TableName.Equals(dbForeignKey.ParentTable, StringComparison.InvariantCultureIgnoreCase))).FirstOrDefault();

                // EntityType is read through a null-conditional, so a missing entity set is logged
                // by the check below instead of throwing here.
                StoreEntityType dependentET = dependentES?.EntityType;

                StoreEntitySet principalES = (EDMXFile.StorageModel.EntitySets
                               .Where((ea) => ea.Schema.Equals(dbForeignKey.ReferencedSchema, StringComparison.InvariantCultureIgnoreCase) && ea.TableName.Equals(dbForeignKey.ReferencedTable, StringComparison.InvariantCultureIgnoreCase))).FirstOrDefault();

                StoreEntityType principalET = principalES?.EntityType;

                if(dependentES == null)
                { WriteLog("Storage entity set for table " + dbForeignKey.ParentTableQualifiedName + " not found in model, association not added for foreign key constraint " + dbForeignKey.ConstraintName); return; }
                if (principalES == null)
                { WriteLog("Storage entity set for table " + dbForeignKey.ReferencedTableQualifiedName + " not found in model, association not added for foreign key constraint " + dbForeignKey.ConstraintName); return; }


                // An entity set without an entity type has no members, so the key columns could
                // not be resolved.
                if (dependentET == null)
                { WriteLog("The storage entity set " + dependentES.Name + " has no associated entity type. The foreign key constraint " + dbForeignKey.ConstraintName + " can not be added to the model."); return; }
                if (principalET == null)
                { WriteLog("The storage entity set " + principalES.Name + " has no associated entity type. The foreign key constraint " + dbForeignKey.ConstraintName + " can not be added to the model."); return; }

                List<Tuple<StoreMemberProperty, StoreMemberProperty>> keys = new List<Tuple<StoreMemberProperty, StoreMemberProperty>>();
                // The parent and referenced columns are paired by position, so ReferencedColumns
                // is read at the same index as ParentColumns.
                for (int keyNo = 0; keyNo < dbForeignKey.ParentColumns.Count; keyNo++)
                {
                    StoreMemberProperty dependentKey = dependentET.MemberProperties
                                        .FirstOrDefault((mp) => mp.Name.Equals(dbForeignKey.ParentColumns[keyNo], StringComparison.InvariantCultureIgnoreCase));
                    // One unresolved column stops the whole association. No partial key list is
                    // added.
                    if (dependentKey == null)
                    { WriteLog("Association key member " + dbForeignKey.ParentColumns[keyNo] + " not found in " + dependentES.Name + " / " + dependentET.Name); return; }
                    
                    StoreMemberProperty principalKey = principalET.MemberProperties
                                        .FirstOrDefault((mp) => mp.Name.Equals(dbForeignKey.ReferencedColumns[keyNo], StringComparison.InvariantCultureIgnoreCase));
                    if (principalKey == null)
                    { WriteLog("Association key member " + dbForeignKey.ReferencedColumns[keyNo] + " not found in " + principalES.Name + " / " + principalET.Name); return; }

                    keys.Add(new Tuple<StoreMemberProperty, StoreMemberProperty>(dependentKey, principalKey));
                }
                
                MultiplicityTypeEnum fromMultiplicity = MultiplicityTypeEnum.ZeroOrOne;
                MultiplicityTypeEnum toMultiplicity = MultiplicityTypeEnum.ZeroOrOne;

                // Compares how many foreign-key columns are key members with how many key members
                // the dependent type has. For example, if the dependent key is (OrderId, LineNo)
                // and the foreign key uses both, then 2 == 2 and the relation is
                // one-to-zero-or-one. A foreign key on OrderId alone gives 1 != 2, so it is
                // many-to-one. When the dependent has no key members, 0 == 0 also takes the first
                // branch.
                if (keys.Count(f => f.Item1.IsKey) == dependentET.MemberProperties.Count((k) => k.IsKey))
                {
                    //The foreign key covers the whole key of the dependent side.
                    fromMultiplicity = MultiplicityTypeEnum.ZeroOrOne;//dependent multiplicity is zero-or-one.
                    // In this branch the dependent key is fully given by the foreign key, so each
                    // dependent row points to exactly one principal row.
                    toMultiplicity = MultiplicityTypeEnum.One;//principal multiplicity is exactly one.
                }
                else
                {
                    //non-key association - many dependents; the principal is optional when any foreign key column is nullable.
                    fromMultiplicity = MultiplicityTypeEnum.Many;
                    // One nullable dependent column is enough to make the principal optional.
                    if (keys.Any((f) => f.Item1.Nullable))
                    { toMultiplicity = MultiplicityTypeEnum.ZeroOrOne; }
                    else
                    { toMultiplicity = MultiplicityTypeEnum.One; }
                }

                // The dependent and principal entity type names are passed as the two role names.
                StoreAssociationSet associationSet = EDMXFile.StorageModel.AddAssociation(dbForeignKey.ConstraintName, dependentES, principalES, dependentET, principalET, dependentET.Name, principalET.Name, fromMultiplicity, toMultiplicity, keys);
                // The log line lists the column pairs in foreign-key order, dependent first.
                WriteLog("Added association " + associationSet.Name + " to storage model, " + dependentES.Name + " (" + string.Join(", ", dbForeignKey.ParentColumns) + ") -> " + principalES.Name + " (" + string.Join(", ", dbForeignKey.ReferencedColumns) + ")");

            }
            catch (Exception ex)
            {
                // Errors for one foreign key are reported and logged, and the loop in
                // UpdateSSDLFromDB goes on to the next key.
                ReportError(ex);
                WriteLog("Failed to add foreign key constraint " + dbForeignKey.ConstraintName + " to the model due to an unexpected error: " + ex.ToString());
            }
        }
        /// <summary>
        /// Copies type, nullability, facets, key flags, store-generated pattern, default and
        /// description from a database column onto a store member. The configured constraint lists
        /// can then upgrade the store-generated pattern.
        /// </summary>
        private void SetSMMemberProperties(StoreMemberProperty member, DBColumn column)
        {
            //SSDL
            member.DataType = column.TypeName;
            // DataType and Nullable are always overwritten. The facets below are written only when
            // they apply, so an older value can remain if they no longer apply.
            member.Nullable = column.IsNullable;

            //collation
            if (!string.IsNullOrEmpty(column.Collation)
                && !column.Collation.Equals(_dbCollation, StringComparison.InvariantCultureIgnoreCase)
                && member.Collation != column.Collation)
            { member.Collation = column.Collation; }

            //maxlength
            if (column.MaxLengthApplies && !column.IsTimestamp)
            {
                // Timestamp columns get no MaxLength even when a length applies.
                member.MaxLength = (int)column.MaxLength;
            }

            //precision/scale
            if (column.PrecisionScaleApplies)
            {
                // Precision and scale are set together whenever the type uses them.
                member.Precision = (int)column.Precision;
                member.Scale = (int)column.Scale;
            }

            // The key flags come straight from the database, so an earlier fallback key is reset
            // here before the table-level fallback runs again.
            member.IsKey = column.IsPrimaryKey;
            member.IsAlternateKey = column.IsAlternateKey;


            //auto-increment etc
            member.StoreGeneratedPattern =
                (column.IsIdentity)
                ? StoreGeneratedPatternEnum.Identity
                : (column.IsComputed || column.IsTimestamp)
                    ? StoreGeneratedPatternEnum.Computed
                    : StoreGeneratedPatternEnum.None;

            //default values
            if (_compareOptions.DB.MemberDefaultConstraints)
            {
                // Default values are copied only when the database compare option for member
                // default constraints is enabled.
                member.DefaultValue = DBTools.ConstantConstraint(column.DefaultConstraint, column.TypeName);
            }

            //check for deployment-specific schema-bound default/identity definitions 
            if (member.IsKey && member.StoreGeneratedPattern == StoreGeneratedPatternEnum.None
                && _compareOptions.DB.IdentityConstraints.Any((ic) => DBTools.ConstraintEquals(ic, column.DefaultConstraint)))
            {
                // A key column with no identity or computed flag is treated as identity when its
                // default matches one of the configured identity constraints.
                member.StoreGeneratedPattern = StoreGeneratedPatternEnum.Identity;
            }
            // This check runs after the identity upgrade, so a column that just became identity is
            // not also made computed.
            if (member.StoreGeneratedPattern == StoreGeneratedPatternEnum.None
                && _compareOptions.DB.ComputedConstraints.Any((ic) => DBTools.ConstraintEquals(ic, column.DefaultConstraint)))
            {
                // Any remaining non-generated column whose default matches a configured computed
                // constraint becomes computed.
                member.StoreGeneratedPattern = StoreGeneratedPatternEnum.Computed;
            }

            //column description
            if (!string.IsNullOrEmpty(column.DescriptionText))
            { member.ShortDescription = column.DescriptionText; }
        }
        /// <summary>
        /// Finds or creates the store entity set and entity type for a table or view, then adds or
        /// updates a member for each selected column. If no primary key results, it picks fallback
        /// key members.
        /// </summary>
        private void AddOrUpdateTableToSSDL(DBTable dbTable, List<object> columnsAndMembers)
        {
            try
            {
                // The schema is matched ignoring case, but TableName is matched with the default
                // case-sensitive comparison.
                StoreEntitySet es = EDMXFile.StorageModel.EntitySets
                                            .FirstOrDefault((esx) =>
                                                esx.Schema.Equals(dbTable.SchemaName, StringComparison.InvariantCultureIgnoreCase)
                                                && esx.TableName.Equals(dbTable.TableName));
                // For a new set, a free name is found with a numeric suffix, the same way as for
                // functions. The real schema and table name are stored separately.
                if (es == null)
                {
                    string esName = dbTable.TableName;
                    int suffix = 1;
                    while (EDMXFile.StorageModel.EntitySets.Any((e) => e.Name == esName))
                    {
                        esName = dbTable.TableName + suffix.ToString();
                        suffix++;
                    }
                    // esName is unused by any entity set after the loop, so a new set is created
                    // under it.
                    es = EDMXFile.StorageModel.GetOrCreateEntitySet(esName);

                    es.Schema = dbTable.SchemaName;
                    es.TableName = dbTable.TableName;
                    // The store type is taken from the view flag, but only when the set is
                    // created. Existing sets keep their store type.
                    es.StoreType = (dbTable.IsView) ? StoreTypeEnum.View : StoreTypeEnum.Table;

                    WriteLog("Added entity set " + esName + " to storage model, corresponding to database table " + dbTable.QualifiedTableName);
                }


                // An entity set found above may still have no entity type, so the type is looked
                // up or created on its own.
                StoreEntityType et = es.EntityType;
                if (et == null)
                {
                    string etName = dbTable.TableName;
                    int suffix = 1;
                    // Entity-type names are made unique the same way, separately from entity-set
                    // names.
                    while (EDMXFile.StorageModel.EntityTypes.Any((e) => e.Name == etName))
                    {
                        etName = dbTable.TableName + suffix.ToString();
                        suffix++;
                    }
                    et = EDMXFile.StorageModel.GetOrCreateEntityType(etName);

                    es.EntityType = et;
                    WriteLog("Added entity type " + etName + " to storage model, corresponding to database table " + dbTable.QualifiedTableName);
                }
                else { WriteLog("Updated entity type " + et.Name + " in storage model, corresponding to database table " + dbTable.QualifiedTableName); }
                // Each entry is either a bare DBColumn, which is matched to a member by column
                // name ignoring case, or a column already paired with its store member.
                foreach (object o in columnsAndMembers)
                {
                    DBColumn column = null;
                    StoreMemberProperty smp = null;

                    if (o is DBColumn)
                    {
                        column = (DBColumn)o;
                        smp = et.MemberProperties.FirstOrDefault((mp) => mp.Name.Equals(column.ColName, StringComparison.InvariantCultureIgnoreCase));
                    }
                    else if (o is Tuple<DBColumn, StoreMemberProperty>)
                    {
                        Tuple<DBColumn, StoreMemberProperty> t = (Tuple<DBColumn, StoreMemberProperty>)o;
                        column = t.Item1;
                        smp = t.Item2;
                    }

                    string smComment = null;

                    // The type name is lowercased, so the cases match regardless of how the
                    // database spells it.
                    switch (column.TypeName.ToLower())
                    {
                        /* Spatial types, supported from EDMX v3 */
                        case "geography":
                        case "geometry":
                            // Spatial columns are kept only for EDMX version 3. Otherwise a
                            // comment is added to the entity type and logged, and the column is
                            // skipped.
                            if (EDMXFile.EDMXVersion != GarbelioEDMXTools.EDMXVersionEnum.V3)
                            {
                                smComment = "  column " + column.ColName + " in table " + dbTable.QualifiedTableName + " is of unsupported type " + column.TypeName + ", and has been excluded from the model.";
                                et.AddComment(smComment);
                                WriteLog(smComment);
                                continue;
                            }
                            else
                            {
                                if (smp == null)
                                {
                                    // The member is created with the column's ordinal, then filled
                                    // by SetSMMemberProperties just like an existing member.
                                    smp = et.GetOrCreateMember(column.ColName, column.TypeName, column.Ordinal);
                                    WriteLog("  added " + column.ColName + " " + column.DBTypeDescription);
                                }
                                else { WriteLog("  updated " + smp.Name + " " + smp.DataTypeLongDescription + " to " + column.DBType); }

                                SetSMMemberProperties(smp, column);

                                continue;
                            }

                        /* Unsupported types */
                        case "hierarchyid":
                        case "sql_variant":
                            //unsupported type
                            smComment = "  column " + column.ColName + " in table " + dbTable.QualifiedTableName + " is of unsupported type " + column.TypeName + ", and has been excluded from the model.";
                            et.AddComment(smComment);
                            WriteLog(smComment);
                            continue;

                        /* All other types incl. normal/core SqlServer types and extended/new 2005/2008 varmax/datepart types */
                        default:
                            {
                                // Both new and existing members go through SetSMMemberProperties,
                                // so an update overwrites the member's facets from the database.
                                if (smp == null)
                                {
                                    smp = et.GetOrCreateMember(column.ColName, column.TypeName, column.Ordinal);
                                    WriteLog("  added " + column.ColName + " " + column.DBTypeDescription);
                                }
                                else { WriteLog("  updated " + smp.Name + " " + smp.DataTypeLongDescription + " to " + column.DBType); }

                                SetSMMemberProperties(smp, column);
                                break;
                            }
                    }
                }

                // This runs after every column is processed, so key flags set by
                // SetSMMemberProperties decide whether a fallback is needed.
                if (!et.MemberProperties.Any((k) => k.IsKey))
                {
                    //no primary key: use the alternate key if there is one, otherwise all non-nullable non-blob columns
                    if (et.MemberProperties.Any((k) => k.IsAlternateKey))
                    {
                        // Only non-blob, non-nullable members are marked. Their key flag is set to
                        // their alternate-key flag.
                        foreach (StoreMemberProperty mp in et.MemberProperties)
                        {
                            if (!mp.IsBlob && !mp.Nullable)
                            { mp.IsKey = mp.IsAlternateKey; }
                        }
                    }
                    else
                    {
                        // Without any alternate key, every non-blob, non-nullable member becomes a
                        // key member. For example, with Id int NOT NULL, Name nvarchar NULL and
                        // Data varbinary(max), only Id becomes a key.
                        foreach (StoreMemberProperty mp in et.MemberProperties)
                        {
                            if (!mp.IsBlob && !mp.Nullable)
                            { mp.IsKey = true; }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure for one table is reported and logged. Later tables and foreign keys
                // are still processed.
                ReportError(ex);
                WriteLog("Failed to add store entity set corresponding to database table " + dbTable.DisplayName + " to the model due to an unexpected error: " + ex.ToString());
            }
        }
        /// <summary>
        /// Creates the DDL provider once, on first access, and returns the same instance
        /// afterwards.
        /// </summary>
        internal GarbelioSQLDDLProvider DDLProvider
        {
            get
            {
                if (_ddlProvider == null)
                {
                    _ddlProvider = new GarbelioSQLDDLProvider();
                    // The header comment is built once, when the provider is created. Its
                    // timestamp is the time of that first access, not the time each script is
                    // produced.
                    _ddlProvider.CommentText = "\r\n *** Generated " + DateTime.Now.ToString("dd MMM yyyy HH:mm:ss")
                                + " by Garbelio DBML/EDMX Tools version " + VersionChecker.GetVersionNumber()
                                + "\r\n *** Please read and verify the actions performed by this script before applying to your database."
                                + "\r\n *** Portions may require manual editing due to missing information in model-generated script portions.\r\n ";
                }
                return _ddlProvider;
            }
            private set { }
        }
        /// <summary>
        /// Runs UpdateDBFromDB and then Recompare, with the same wait cursor, progress dialog and
        /// error handling as the model-update button.
        /// </summary>
        private void btnDBUpdateDB_Click(object sender, EventArgs e)
        {
            try
            {
                // As in the model-update handler, the finally block restores the cursor and closes
                // the progress dialog even when an error is reported.
                Application.UseWaitCursor = true;
                ShowProgressDialog();
                UpdateDBFromDB();

                Recompare();
            }
            catch (Exception ex) { ReportError(ex); }
            finally { HideProgressDialog(); Application.UseWaitCursor = false; }
        }
        #endregion
    }
}
