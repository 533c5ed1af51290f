/*
 * Builds storage-model (SSDL) tables, columns, mappings and associations in the EDMX file from the
 * conceptual-model objects the user selected in the CSDL tree. For each selected entity set or
 * type, it first settles which inheritance strategy to use. It then gets or creates a store entity
 * set and type and an entity-set mapping, and creates or updates store columns for all members or
 * only the selected ones. Finally it adds a foreign key to the base table for subtype tables, or a
 * discriminator condition for single-table hierarchies. All entities are handled before the
 * selected association sets, which are then added or replaced in the storage model. The work
 * depends on dialog state: _compareOptions, EDMXFile, tvwCSDL, ddlInheritanceStrategy and
 * WriteLog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Services.Description;
using System.Windows.Forms;
using System.Xml.XPath;

using EnvDTE;
using EnvDTE80;
using VSLangProj;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.OLE.Interop;

using IxroTro.DDLProvider;
using BrinoTia;

using GarbelioEDMXTools;

namespace IxroTro
{
	internal partial class EDMXModelComparerDialog : Form
	{
		private void UpdateSSDLFromCSDL()
		{
			// Each tuple holds a status, the selected object, and a list of selected children.
			// Judging by the casts below, that list can hold ModelMemberProperty items or pairs of
			// model and store members.
			List<Tuple<ObjectStatusEnum, object, List<object>>> selCSDLEntities = GetSelectedCSDLObjects(this.tvwCSDL.Nodes, 0, String.Empty);

			// This is the strategy from the options. It is used for sets that have none yet and
			// for overriding sets that already have one.
			EDMXInheritanceStrategyEnum inheritanceStrategy = this._compareOptions.ModelFirstOptions.InheritanceStrategy;
            if (inheritanceStrategy == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_MIXED)
            {
                // When the options say mixed, the dialog's dropdown decides. Its index is shifted
                // by one, so index 0 becomes the enum value 1.
                inheritanceStrategy = (EDMXInheritanceStrategyEnum)(ddlInheritanceStrategy.SelectedIndex + 1);
            }

            // Only these three object shapes are entities. Association sets from the same
            // selection are handled after this loop.
            foreach (var entity in selCSDLEntities.Where(o => o.Item2 is ModelEntitySet || 
                                                              o.Item2 is ModelEntityType ||
                                                              o.Item2 is Tuple<ModelEntitySet, ModelEntityType>))
			{
				// The branches below fill in both halves. A selected set supplies its type, a
				// selected type supplies its set, and a tuple names both.
				ModelEntitySet modelEntSet = null;
				ModelEntityType modelEntType = null;
				if (entity.Item2 is ModelEntitySet)
				{
					modelEntSet = (ModelEntitySet)entity.Item2;
					modelEntType = modelEntSet.EntityType;
				}
				else if (entity.Item2 is ModelEntityType)
				{
					modelEntType = (ModelEntityType)entity.Item2;
					modelEntSet = modelEntType.EntitySet;
				}
				else if (entity.Item2 is Tuple<ModelEntitySet, ModelEntityType>)
				{
					Tuple<ModelEntitySet, ModelEntityType> cse = (Tuple<ModelEntitySet, ModelEntityType>)entity.Item2;
					modelEntSet = cse.Item1;
					modelEntType = cse.Item2;
				}

				var modelInheritance = modelEntSet.InheritanceStrategy;

                // Sets without a strategy take the resolved one only if their type is part of a
                // hierarchy. Sets marked mixed keep that marker on the set, but this pass still
                // works with the resolved strategy.
                if (modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_NONE ||
                    modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_MIXED)
                {
                    if (modelEntType.HasBaseType || modelEntType.HasSubTypes)
                    {
                        if (modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_NONE)
                            modelEntSet.InheritanceStrategy = inheritanceStrategy;
                    }                        
                    modelInheritance = inheritanceStrategy;
                }
                else if (modelInheritance != EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_NONE &&
                         modelInheritance != EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_MIXED &&
                         modelInheritance != inheritanceStrategy)
                {
                    // A conflicting strategy may only be switched while the set has no store
                    // tables. The user is asked, and declining keeps the old strategy for the rest
                    // of this pass.
                    if (modelEntSet.EntitySetMapping == null || modelEntSet.EntitySetMapping.StoreEntitySets.Any() == false)
                    {
                        var dr = MessageBox.Show("The entity set " + modelEntSet.Name 
                            + " has used " + modelInheritance.ToString() + " inheritance in the past. The current setting is "
                            + inheritanceStrategy.ToString() + ".\r\n" 
                            + "Do you want to to use " + inheritanceStrategy.ToString() + " instead of " + modelInheritance.ToString() + " inheritance?",
                            AddinSettings.Settings.AppName,                                              
                            MessageBoxButtons.YesNo, 
                            MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button2);

                        // Only an explicit Yes switches the strategy, because No is the default
                        // button. Otherwise the set keeps its earlier strategy.
                        if (dr == DialogResult.Yes)
                        {
                            modelEntSet.InheritanceStrategy = inheritanceStrategy;
                            modelInheritance = inheritanceStrategy;
                        }
                    }
                    else
                    {
                        // Once store tables exist, the old strategy stays in force. The message is
                        // logged and shown, and processing continues with the old strategy.
                        string msg = "The entity set " + modelEntSet.Name  + 
                                     " is currently using " + modelInheritance.ToString() + ". To change to use " + inheritanceStrategy.ToString() + 
                                     " instead, existing mappings must be removed first.";
                        WriteLog(msg);
                        MessageBox.Show(msg);
                    }
                }
                
                // Filled in by one of the two branches below. They stay null if the strategy
                // matches none of the switch cases.
                StoreEntitySet storeEntSet = null;
                StoreEntityType storeEntType = null;
                
				EntitySetMapping entitySetMapping = null;
                // No mapping, or a mapping with no store sets, means a new table is built. For
                // example, a subtype named Employee whose top-level base set is People gets
                // "People_Employee" when naming by type. With LowercaseNames that becomes
                // "people_employee".
                if (modelEntSet.EntitySetMapping == null || modelEntSet.EntitySetMapping.StoreEntitySets.Any() == false)
                {
                    // If the model entity set doesn't have a mapping create one
                    var schemaName = _compareOptions.ModelFirstOptions.DefaultSchemaName;
                    var tableName = _compareOptions.ModelFirstOptions.TableName == TableNameOptionEnum.EntitySetName ? modelEntSet.Name : modelEntType.Name;

                    if (modelEntType.HasBaseType)
                        tableName = modelEntType.TopLevelBaseType.EntitySet.Name + "_" + tableName;

                    if (_compareOptions.ModelFirstOptions.SplitNames == true)
                        tableName = String.Join("_", Pluralizer.SplitCamelCase(tableName));

                    if (_compareOptions.ModelFirstOptions.LowercaseNames) 
                        tableName = tableName.ToLower();

                    // GetOrCreate reuses an existing storage set or type where one exists. The
                    // store set is then pointed at the store type so that columns added later land
                    // in this table.
                    storeEntSet = EDMXFile.StorageModel.GetOrCreateEntitySet(modelEntSet, modelEntType, schemaName, tableName);
                    storeEntType = EDMXFile.StorageModel.GetOrCreateEntityType(modelEntType);
					storeEntSet.EntityType = storeEntType;

                    // Remove ourdated mapping first
                    if (modelEntSet.EntitySetMapping != null) modelEntSet.EntitySetMapping.Remove();

					// Add a new entity set mapping in the C-S mapping section
					entitySetMapping = EDMXFile.CSMapping.AddMapping(modelEntSet, new[] { storeEntSet });
				}
				else
				{
					// An existing mapping is extended. Subtype strategies need a table of their
					// own for each type, while table-per-hierarchy shares the mapping's first
					// table.
					switch (modelInheritance)
					{
                        case EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_ENTITIES_FOR_SUBTYPES:
                        case EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_ENTITIES_FOR_SUBTYPES_NESTED:
                            // Looks for a store set already mapped for this exact type. If there
                            // is none, it creates one with the same naming rules used for a
                            // brand-new mapping.
                            storeEntSet = modelEntSet.EntitySetMapping.StoreEntitySetsFor(modelEntType).FirstOrDefault();

                            if (storeEntSet == null)
                            {
                                var schemaName = _compareOptions.ModelFirstOptions.DefaultSchemaName;
                                var tableName = _compareOptions.ModelFirstOptions.TableName == TableNameOptionEnum.EntitySetName ? modelEntSet.Name : modelEntType.Name;

                                if (modelEntType.HasBaseType)
                                    tableName = modelEntType.TopLevelBaseType.EntitySet.Name + "_" + tableName;

                                if (_compareOptions.ModelFirstOptions.SplitNames == true)
                                    tableName = String.Join("_", Pluralizer.SplitCamelCase(tableName));

                                if (_compareOptions.ModelFirstOptions.LowercaseNames) 
                                    tableName = tableName.ToLower();

                                storeEntSet = EDMXFile.StorageModel.GetOrCreateEntitySet(modelEntSet, modelEntType, schemaName, tableName);
                                storeEntType = EDMXFile.StorageModel.GetOrCreateEntityType(modelEntType);
                                storeEntSet.EntityType = storeEntType;
                            }
                            else
                            {
                                storeEntType = storeEntSet.EntityType;
                            }

                            break;
                        case EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_TABLE_PER_HIERARCHY:
                            // This branch is reached only when the mapping has at least one store
                            // set, so FirstOrDefault does not return null here.
                            storeEntSet = modelEntSet.EntitySetMapping.StoreEntitySets.FirstOrDefault();
		                    storeEntType = storeEntSet.EntityType;
                            break;
					}

					// Registers this model type against the chosen store type inside the existing
					// mapping, so that the member mappings added below have a type mapping to
					// attach to.
					entitySetMapping = modelEntSet.EntitySetMapping;
                    entitySetMapping.AddEntityTypeMapping(modelEntType, storeEntType);

				}

				// A null list, or one without members of either shape, means the whole entity was
				// selected. In that case every column the strategy needs is mapped, not just the
				// chosen members.
				if (entity.Item3 == null || 
					(entity.Item3.OfType<Tuple<ModelMemberProperty, StoreMemberProperty>>().Any() == false && entity.Item3.OfType<ModelMemberProperty>().Any() == false))
				{
					List<ModelMemberProperty> tableProperties = null;

					if (modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_ENTITIES_FOR_SUBTYPES)
					{
						// For separate subtype tables, only members declared on this type plus key
						// members go into its table. Ordering by the declaring type's base-type
						// count puts root members first. For example, a member of the root (0 base
						// types) comes before one declared two levels down (2).
						tableProperties = modelEntType.MemberProperties.Where(mp => mp.EntityType == modelEntType || mp.IsKey)
							.OrderBy(mp => mp.EntityType != null ? mp.EntityType.BaseTypes.Count() : 0).ToList();
					}
					else if (modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_ENTITIES_FOR_SUBTYPES_NESTED)
					{
						// The nested subtype strategy and table-per-hierarchy keep every member,
						// in the same root-first order.
						tableProperties = modelEntType.MemberProperties.OrderBy(mp => mp.EntityType != null ? mp.EntityType.BaseTypes.Count() : 0).ToList();
					}
					else if (modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_TABLE_PER_HIERARCHY)
					{
						tableProperties = modelEntType.MemberProperties.OrderBy(mp => mp.EntityType != null ? mp.EntityType.BaseTypes.Count() : 0).ToList();
					}

					foreach (ModelMemberProperty modelMember in tableProperties)
					{
						// Column names use the same split and lowercase options as table names.
						var storeName = modelMember.Name;
						
						if (_compareOptions.ModelFirstOptions.SplitNames == true)
							storeName = String.Join("_", Pluralizer.SplitCamelCase(storeName));

						if (_compareOptions.ModelFirstOptions.LowercaseNames) 
							storeName = storeName.ToLower();

						// GetOrCreateMember reuses a column with that name, so running this again
						// updates the column rather than adding a duplicate. SetSMMemberProperties
						// is then called with the store and model member pair.
						var storeMember = storeEntType.GetOrCreateMember(storeName);
						SetSMMemberProperties(storeMember, modelMember);

                        // In a subtype's own table, no column is marked as store-generated, not
                        // even the shared key.
                        if (modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_ENTITIES_FOR_SUBTYPES && modelEntType.HasBaseType)
                            storeMember.StoreGeneratedPattern = StoreGeneratedPatternEnum.NONE;

						entitySetMapping.AddMemberMapping(modelMember, storeMember, modelEntType);
					}

					// Logging is wrapped in a try with an empty catch, so a failure while building
					// the log text cannot stop the update.
					try
					{
						WriteLog("Added entity set " + storeEntSet.Name + " and entity type " + storeEntType.Name + " to storage model:\r\n  " + 
							     String.Join("\r\n  ", storeEntType.MemberProperties.Select( smp => smp.Name + " " + smp.DataTypeLongDescription)));
					}
					catch
					{
					}
				}
				else
				{
					// Only the selected members are handled, plus extra ones. With separate
					// subtype tables, the top-level base type's keys are added so the subtype
					// table always gets key columns. The other strategies add all of the direct
					// base type's members. Union drops members that appear in both sources.
					List<ModelMemberProperty> modelMembers = null;
					if (modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_ENTITIES_FOR_SUBTYPES)
					{
						modelMembers = entity.Item3.OfType<ModelMemberProperty>().Where(mp => mp.EntityType == modelEntType || mp.IsKey)
							.Union(modelEntType.HasBaseType ? modelEntType.TopLevelBaseType.MemberProperties.Where(mp => mp.IsKey) : new List<ModelMemberProperty>())
							.OrderBy(mp => mp.EntityType != null ? mp.EntityType.BaseTypes.Count() : 0).ToList();
					}
					else if (modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_ENTITIES_FOR_SUBTYPES_NESTED)
					{
						modelMembers = entity.Item3.OfType<ModelMemberProperty>().Union(modelEntType.HasBaseType ? modelEntType.BaseType.MemberProperties : new List<ModelMemberProperty>())
							.OrderBy(mp => mp.EntityType != null ? mp.EntityType.BaseTypes.Count() : 0).ToList();
					}
					else if (modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_TABLE_PER_HIERARCHY)
					{
						modelMembers = entity.Item3.OfType<ModelMemberProperty>().Union(modelEntType.HasBaseType ? modelEntType.BaseType.MemberProperties : new List<ModelMemberProperty>())
							.OrderBy(mp => mp.EntityType != null ? mp.EntityType.BaseTypes.Count() : 0).ToList();
					}
					foreach (ModelMemberProperty modelMember in modelMembers)
					{
						var storeMemberProperties = modelMember.StoreMembers;

						// Because && binds tighter than ||, the subtype strategies only count an
						// existing column that belongs to this store type. Table-per-hierarchy
						// counts any existing store member. If no store member counts, a new
						// column is created; otherwise the existing ones are updated.
						if (storeMemberProperties.Any(sm => (modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_ENTITIES_FOR_SUBTYPES || 
                                                             modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_ENTITIES_FOR_SUBTYPES_NESTED) && sm.EntityType == storeEntType || 
                                                             modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_TABLE_PER_HIERARCHY) == false)
						{
							// Nothing is created when no store type was settled above.
							if (storeEntType != null)
							{
								var storeName = modelMember.Name;

                                if (_compareOptions.ModelFirstOptions.SplitNames == true)
                                    storeName = String.Join("_", Pluralizer.SplitCamelCase(storeName));

                                if (_compareOptions.ModelFirstOptions.LowercaseNames) 
                                    storeName = storeName.ToLower();
                                
                                var storeMember = storeEntType.GetOrCreateMember(storeName);
								SetSMMemberProperties(storeMember, modelMember);

								if (modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_ENTITIES_FOR_SUBTYPES && modelEntType.HasBaseType)
									storeMember.StoreGeneratedPattern = StoreGeneratedPatternEnum.NONE;
                                else if(modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_TABLE_PER_HIERARCHY && modelMember.IsKey == false && modelMember.Nullable == false)
                                {
                                    if(modelEntType.HasBaseType || modelEntType.HasSubTypes)
                                    {
                                        // Set non-key members of types in a hierarchy to nullable since other types in the same table store NULLs for them
                                        storeMember.Nullable = true;
                                        modelMember.Nullable = true;
                                        WriteLog("Changed member " + modelMember.Name + " from not nullable to nullable to comply with TPH inheritance requirements.");
                                    }
                                }

								// Maps the model member to the column in this set's mapping,
								// scoped to the current model type.
								modelEntSet.EntitySetMapping.AddMemberMapping(modelMember, storeMember, modelEntType);

								try
								{
									WriteLog("Added member " + storeMember.Name + " " + storeMember.DataTypeLongDescription + " to storage model type " + storeEntType.Name + " (" + storeEntSet.Name +")");
								}
								catch
								{
								}
							}
						}
						else
						{
							// Updates every store member that the model member already maps to,
							// and adds a member mapping only if that exact triple is not there
							// yet.
							foreach (StoreMemberProperty smp in modelMember.StoreMembers)
							{
								SetSMMemberProperties(smp, modelMember);

								if (modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_TABLE_PER_HIERARCHY &&
									modelMember.IsKey == false && modelMember.Nullable == false)
								{
                                    if (modelEntType.HasBaseType || modelEntType.HasSubTypes)
                                    {
                                        // Set non-key members of types in a hierarchy to nullable since other types in the same table store NULLs for them
                                        smp.Nullable = true;
                                        modelMember.Nullable = true;
                                        WriteLog("Changed member " + modelMember.Name + " from not nullable to nullable to comply with TPH inheritance requirements.");
                                    }
								}

                                // First check if the property is already mapped
                                if (modelEntSet.EntitySetMapping.MemberMappings.Any(mm => mm.Item1 == smp && mm.Item2 == modelMember && mm.Item3 == modelEntType) == false)
                                {
                                    // Only if not create new mapping
                                    modelEntSet.EntitySetMapping.AddMemberMapping(modelMember, smp, modelEntType);
                                }

								try
								{
									// Logs the store type and store set that own the column, which
									// may differ from the current entity's table.
									WriteLog("Updated member " + smp.Name + " " + smp.DataTypeLongDescription + " in storage model type " + smp.EntityType.Name + " (" + smp.EntityType.EntitySet.Name + ")");
								}
								catch
								{
								}
							}
						}
					}

					// Pairs that are already matched only get their store column refreshed from
					// the model member. No mapping is added for them.
					foreach (Tuple<ModelMemberProperty, StoreMemberProperty> itemMember in entity.Item3.OfType<Tuple<ModelMemberProperty, StoreMemberProperty>>())
					{
						var modelMember = itemMember.Item1;
						var storeMember = itemMember.Item2;
						SetSMMemberProperties(storeMember, modelMember);

						try
						{
							WriteLog("Updated member " + storeMember.Name + " " + storeMember.DataTypeLongDescription + " in conceptual model type " + storeMember.EntityType.Name + " (" + storeMember.EntityType.EntitySet.Name + ")");
						}
						catch
						{
						}
					}
				}

                // Only for separate subtype tables is the subtype table linked to its direct base
                // type's table.
                if (modelEntType.HasBaseType && modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_ENTITIES_FOR_SUBTYPES)
                {
                    // If the base entity type is part of some store entity set, we need to add an association between the store entity sets

                    var storeEntSetBase = modelEntSet.EntitySetMapping.StoreEntitySetsFor(modelEntType.BaseType).FirstOrDefault();
                    
                    // The link is made only when both tables are known and they are different
                    // tables.
                    if (storeEntSetBase != null && storeEntSet != null && storeEntSetBase != storeEntSet)
                    {
                        // Key columns are paired by equal name, keeping only pairs where the
                        // column is a key on both sides. For example, subtype columns Id (key) and
                        // Salary with base columns Id (key) and Name give the single pair (Id,
                        // Id).
                        var keyProps = (from smp in storeEntType.MemberProperties
                                        join psmp in storeEntSetBase.EntityType.MemberProperties on smp.Name equals psmp.Name
                                        select new {smp, psmp})
                                       .Where(a => a.smp.IsKey && a.psmp.IsKey)
                                       .Select(a => new Tuple<StoreMemberProperty, StoreMemberProperty>(a.smp, a.psmp)).ToList();

                        // For example, store sets People_Employee and People give
                        // "FK_People_Employee_People".
                        var fkName = "FK_" + storeEntSet.Name + "_" + storeEntSetBase.Name;

                        // If there is already an FK with this name, remove it first.
                        var storeFK = EDMXFile.StorageModel.AssociationSets.FirstOrDefault(fk => fk.Name == fkName);
                        // Removing the old association with the same name makes a rerun replace
                        // the foreign key instead of adding a second one.
                        if (storeFK != null) storeFK.Remove();

                        // The subtype side is zero-or-one and the base side is one, so each base
                        // row has at most one matching subtype row.
                        storeFK = EDMXFile.StorageModel.AddAssociation(fkName, storeEntSet, storeEntSetBase, 
                                                                       storeEntSet.EntityType, storeEntSetBase.EntityType,
                                                                       storeEntSet.EntityType.Name, storeEntSetBase.EntityType.Name,
                                                                       MultiplicityTypeEnum.ZERO_OR_ONE, MultiplicityTypeEnum.ONE, 
                                                                       keyProps
                                                                       );
                    }
                }
                else if (modelEntType.HasBaseType && modelInheritance == EDMXInheritanceStrategyEnum.EDMX_INHERITANCE_STRATEGY_TABLE_PER_HIERARCHY)
                {
                    // For TPH inheritance add the discriminator column
                    var discriminatorColumnName = "discriminator" + (modelEntType.BaseTypes.Count() > 1 ? "_" + modelEntType.BaseTypes.Count().ToString() : String.Empty);
                    // The discriminator name depends on depth. A type with one base type uses
                    // "discriminator", and one with two base types uses "discriminator_2".
                    StoreMemberProperty discriminatorColumn = null;
                    // A missing discriminator column is created as a nullable nvarchar of length
                    // 255. An existing column with that name is reused as it is.
                    if (storeEntType.MemberProperties.Any(mp => mp.Name.Equals(discriminatorColumnName)) == false)
                    {
                        discriminatorColumn = storeEntType.GetOrCreateMember(discriminatorColumnName, "nvarchar");
                        discriminatorColumn.MaxLength = 255;
                        discriminatorColumn.Nullable = true;
                    }
                    else
                    {
                        discriminatorColumn = storeEntType.MemberProperties.FirstOrDefault(mp => mp.Name.Equals(discriminatorColumnName));
                    }

                    // Rows of this type are those whose discriminator column holds the type name,
                    // for example "Employee".
                    modelEntSet.EntitySetMapping.AddMappingCondition(modelEntType, discriminatorColumn, modelEntType.Name);
                }
			}

			//Add selected associations to the storage model.
			foreach (Tuple<ObjectStatusEnum, object, List<object>> entity in selCSDLEntities.Where(o => o.Item2 is ModelAssociationSet))
			{
				// Many-to-many associations go through AddSSDLManyToManyAssociation. All others
				// are matched to a store association by name, ignoring case.
				ModelAssociationSet modelAssoc = (ModelAssociationSet)entity.Item2;
				if (modelAssoc.FromMultiplicity == MultiplicityTypeEnum.MANY && 
					modelAssoc.ToMultiplicity == MultiplicityTypeEnum.MANY)
				{
					AddSSDLManyToManyAssociation(modelAssoc);
				}
				else
				{
					// Check if association already exists in StoreModel, if not add it	
					StoreAssociationSet storeAssoc = EDMXFile.StorageModel.AssociationSets.FirstOrDefault(aset => aset.Name.Equals(modelAssoc.Name, StringComparison.InvariantCultureIgnoreCase));
					// The log line is written only when AddStoreAssociation returns an
					// association.
					if (storeAssoc == null)
					{
						storeAssoc = AddStoreAssociation(modelAssoc);
						if(storeAssoc != null) WriteLog("Added association " + storeAssoc.Name + " to storage model.");
					}
					else
					{
						// An existing association with the same name is replaced, not updated in
						// place. ReplaceStoreAssociation returns null when it cannot be re-created; then
						// the old one is kept and nothing is logged.
						storeAssoc = ReplaceStoreAssociation(storeAssoc, modelAssoc);
						if(storeAssoc != null) WriteLog("Replaced association " + storeAssoc.Name + " in the storage model.");
					}
				}			
			}
		}
	}
}
