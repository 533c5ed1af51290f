/*
 * Compares an EDMX storage model with the schema read from a SQL Server database and reports
 * differences in both directions. The Load methods fill the fields with the database's tables,
 * columns, foreign keys, procedures and schemas. SplitMembersAndFKs then groups columns and
 * foreign keys per table, and InferForeignKeys can add foreign keys guessed from column naming.
 * Each Get method reads those shared fields together with the model and the compare options, and
 * returns an empty list when its option is off. Callers therefore load and split before comparing,
 * and run inference before GetFKsMissingInModel if inferred keys should count.
 */
extern alias HEDMX;

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Data;
using System.Data.SqlClient;
using System.Data.Linq;
using System.Text.RegularExpressions;

namespace IxroTro
{
	internal class EDMXModelSchemaComparer
	{
		
		/// <summary>
		/// The model being compared. Every comparison reads its storage model, and the constructor
		/// writes its provider manifest token.
		/// </summary>
		private HEDMX.GarbelioEDMXTools.EDMXFile _edmxFile = null;

		private EDMXCompareOptions _compareOptions = null;
		private List<DBTable> _dbTables;
		/// <summary>
		/// Columns per table, keyed by the DBTable objects held in _dbTables. SplitMembersAndFKs
		/// builds it, and it is null until then.
		/// </summary>
		private Dictionary<DBTable, List<DBColumn>> _tableMembers;
		/// <summary>
		/// Foreign keys in which the table is either the parent side or the referenced side. Views
		/// get no entry here.
		/// </summary>
		private Dictionary<DBTable, List<DBForeignKey>> _tableFKs;
		private List<DBProcedure> _dbProcs;
		private List<DBColumn> _columns;
		private List<DBForeignKey> _fkConstraints;
		private List<DBSchema> _schemas;
		/// <summary>
		/// Set by InferForeignKeys. GetFKsMissingInModel treats null as having no inferred keys.
		/// </summary>
		private List<DBForeignKey> _inferredFKs;
		private string ConnectString { get; set; }
		private DBServerVersion DBServerVersion { get; set; }

		#region Overloads

		/// <summary>
		/// Besides storing its arguments, the constructor sets the provider manifest token on the
		/// given EDMX file's storage model, so the object passed in is changed.
		/// </summary>
		internal EDMXModelSchemaComparer
			(HEDMX.GarbelioEDMXTools.EDMXFile edmxFile
            , EDMXCompareOptions compareOptions
			, string connectString
			, DBServerVersion dbServerVersion)
		{
			// Store EDMX file.
			_edmxFile = edmxFile;

			// Store comparison options.
			_compareOptions = compareOptions;

			// Store connection string.
			this.ConnectString = connectString;

			// Store DB server version.
			this.DBServerVersion = dbServerVersion;

			// Setup the provider manifest token for various SQL server versions.
			switch (dbServerVersion)
			{
				case IxroTro.DBServerVersion.SQL2000:
					edmxFile.StorageModel.ProviderManifestToken = "2000";
					break;

				case IxroTro.DBServerVersion.SQL2005:
					edmxFile.StorageModel.ProviderManifestToken = "2005";
					break;

				case IxroTro.DBServerVersion.SQL2008:
					edmxFile.StorageModel.ProviderManifestToken = "2008";
					break;

				case IxroTro.DBServerVersion.SQL2014:
				// SQL2012, SQL2014 and SQLAzure all receive the token 2008. A server version with
				// no case here leaves the token unchanged.
				case IxroTro.DBServerVersion.SQL2012: /* SQL2012 will use the same manifest as SQL2008 */
					edmxFile.StorageModel.ProviderManifestToken = "2008";
					break;

				case IxroTro.DBServerVersion.SQLAzure:
					edmxFile.StorageModel.ProviderManifestToken = "2008";
					break;
			}
		}

		#endregion
		
		#region Comparison Methods
        
		internal
		
		List<DBTable> GetTablesPresentInModel()
		{
			// A table counts as present when some entity set has the same table and schema names,
			// ignoring case. The later OrderBy is a stable sort, so the result is in schema order
			// with table name as the tiebreak: b.X, a.Y and a.B come out as a.B, a.Y, b.X.
			List<DBTable> data = this._dbTables
				.Where(t => { return _edmxFile.StorageModel.EntitySets.Any(es => es.TableName.Equals(t.TableName, StringComparison.InvariantCultureIgnoreCase) && es.Schema.Equals(t.SchemaName, StringComparison.InvariantCultureIgnoreCase)); })
				.OrderBy(to => to.TableName)
				.OrderBy(to2 => to2.SchemaName)
				.ToList();

			return data;
		}

		internal
		
		List<DBTable> GetTablesMissingInModel()
		{
			List<DBTable> data = null;
			// When neither option is set, the result is an empty list, not null.
			if (_compareOptions.DB.NewViews || _compareOptions.DB.NewTables)
			{
				// && binds tighter than ||, so the first clause keeps non-views when NewTables is
				// set and views when NewViews is set. A table is then kept only if no entity set
				// matches it and its qualified name is not on the ignore list.
				data = this._dbTables
					.Where(t => { return (_compareOptions.DB.NewTables && !t.IsView || _compareOptions.DB.NewViews && t.IsView) 
						&& _edmxFile.StorageModel.EntitySets.Any(es => es.TableName.Equals(t.TableName, StringComparison.InvariantCultureIgnoreCase) 
							&& es.Schema.Equals(t.SchemaName, StringComparison.InvariantCultureIgnoreCase)) == false
						&& _compareOptions.DB.IgnoreTablesViews.Any(ign => ign.Name.Equals(t.QualifiedTableName, StringComparison.InvariantCultureIgnoreCase)) == false
						; })
					.OrderBy(to => to.TableName)
					.OrderBy(to2 => to2.SchemaName)
					.ToList();
			}
            else
            {
                data = new List<DBTable>();
            }

			return data;
		}

		/// <summary>
		/// Gets the list of tables that are present in both db and the model but the members of the table
		/// are not present in the model.
		/// </summary>
		/// <param name="tablesPresentInModel"></param>
		/// <returns>a tuple list where Item1 = table, Item2 = entitySet, Item3 = the list of columns for the table</returns>
		internal
		
		List<Tuple<DBTable, HEDMX.GarbelioEDMXTools.StoreEntitySet, List<DBColumn>>> GetMembersMissingInModel(List<DBTable> tablesPresentInModel)
		{
			List<Tuple<DBTable, HEDMX.GarbelioEDMXTools.StoreEntitySet, List<DBColumn>>> data = null;
			if (_compareOptions.DB.NewMembers)
			{
				// Pairs each present table with its entity set through case-insensitive
				// SchemaTable keys, then with its column list. The second join matches DBTable
				// keys directly, so the argument should hold the same objects as _dbTables, which
				// is what GetTablesPresentInModel returns.
				var details = from a in from tp in tablesPresentInModel
							  join es in this._edmxFile.StorageModel.EntitySets on new SchemaTable(tp.SchemaName, tp.TableName) equals new SchemaTable(es.Schema, es.TableName)
							  select new { tp, es }
						  join dm in this._tableMembers on a.tp equals dm.Key
						  select new { a, dm };

				// Entity sets without an entity type are dropped before MemberProperties is read.
				// A column is reported when it is not ignored and its name is not among the entity
				// type's member names; that name test uses plain string equality, so it is
				// case-sensitive. Tables left with no such columns are removed.
				data = details
					.Where(a => _compareOptions.DB.IgnoreTablesViews.Any(ign => ign.Name.Equals(a.a.tp.QualifiedTableName, StringComparison.InvariantCultureIgnoreCase)) == false &&
								a.a.es.EntityType != null)
						.OrderBy(a => a.a.tp.SchemaName)
						.ThenBy(a => a.a.tp.TableName)
						.Select(a =>
					new {
						tp = a.a.tp,
						es = a.a.es,
						d = a.dm.Value.Where(v => _compareOptions.DB.IgnoreMembers.Any(im => im.Name.Equals(v.FullName, StringComparison.InvariantCultureIgnoreCase)) == false && a.a.es.EntityType.MemberProperties.Select(n => n.Name).Contains(v.ColName) == false)
											 .OrderBy(o => o.Ordinal).ToList()
					}).Where(mmm => mmm.d.Any())
					.Select(mmm => new Tuple<DBTable, HEDMX.GarbelioEDMXTools.StoreEntitySet, List<DBColumn>>(mmm.tp, mmm.es, mmm.d)).ToList();
			}
			else
			{
				data = new List<Tuple<DBTable, HEDMX.GarbelioEDMXTools.StoreEntitySet, List<DBColumn>>>();
			}
			return data;
		}
		
		/// <summary>
		/// Gets a list of db tables that are both present in db and the model, but where some(one or more) member(s) does
		/// not match in terms of datatype or nullability or maxlength or primary key.
		/// </summary>
		/// <param name="tablesPresentInModel"></param>
		/// <returns>
		/// a tuple list where 
		///		Item1 = the table from db, 
		///		Item2 = EntitySet from model, 
		///		Item3 = a tuple list where Item1 = member from db, Item2 = member from model
		/// </returns>
		internal
		
		List<Tuple<DBTable, HEDMX.GarbelioEDMXTools.StoreEntitySet, List<Tuple<DBColumn, HEDMX.GarbelioEDMXTools.StoreMemberProperty>>>> GetMembersDifferentInModel(List<DBTable> tablesPresentInModel)
		{
			List<Tuple<DBTable, HEDMX.GarbelioEDMXTools.StoreEntitySet, List<Tuple<DBColumn, HEDMX.GarbelioEDMXTools.StoreMemberProperty>>>> data = null;
			if (_compareOptions.DB.ChangedMembers)
			{
				// Uses the same pairing as GetMembersMissingInModel. Columns are then paired with
				// model members of exactly equal name, so a column that has no same-named member
				// never appears in this result.
				var details = from a in from tp in tablesPresentInModel
							  join es in this._edmxFile.StorageModel.EntitySets on new SchemaTable(tp.SchemaName, tp.TableName) equals new SchemaTable(es.Schema, es.TableName)
							  select new { tp, es }
						  join dm in this._tableMembers on a.tp equals dm.Key
						  select new { a, dm };

				data = details
					.Where(a => _compareOptions.DB.IgnoreTablesViews.Any(ign => ign.Name.Equals(a.a.tp.QualifiedTableName, StringComparison.InvariantCultureIgnoreCase)) == false &&
								a.a.es.EntityType != null)
						.OrderBy(a => a.a.tp.SchemaName)
						.ThenBy(a => a.a.tp.TableName)
						.Select(a =>
					new
					{
						tp = a.a.tp,
						es = a.a.es,
						d = (from tbm in a.dm.Value
							 join etm in a.a.es.EntityType.MemberProperties on tbm.ColName equals etm.Name
							 select new { tbm, etm })
							 .OrderBy(f => f.tbm.Ordinal)
							 .Where(i =>
							 {
								 // The checks run in order, and the first one that fires reports
								 // the pair. A member on the ignore list is never reported.
								 if (_compareOptions.DB.IgnoreMembers.Any(im => im.Name.Equals(i.tbm.FullName, StringComparison.InvariantCultureIgnoreCase)))
									 return false;

								 if (_compareOptions.DB.MemberDataType == true && !i.tbm.TypeName.Equals(i.etm.DataType, StringComparison.InvariantCultureIgnoreCase))
									 return true;

								 if (_compareOptions.DB.MemberNullability == true && i.tbm.IsNullable != i.etm.Nullable)
									 return true;

								 // This check is skipped when both defaults are null or empty.
								 // Otherwise DBTools.ConstantConstraint normalises the database
								 // default for the column type, and the result is compared with
								 // the model default, so a default present on only one side is
								 // reported.
								 if (_compareOptions.DB.MemberDefaultConstraints == true 
									 && !(String.IsNullOrEmpty(i.tbm.DefaultConstraint) && String.IsNullOrEmpty(i.etm.DefaultValue))
									 && (DBTools.ConstantConstraint(i.tbm.DefaultConstraint, i.tbm.TypeName) != i.etm.DefaultValue)
								)
									return true;

								 // Max length, and precision and scale below, only count for
								 // columns whose flags say they apply.
								 if (_compareOptions.DB.MemberMaxLength == true && i.tbm.MaxLengthApplies == true && i.tbm.MaxLength != i.etm.MaxLength)
									 return true;

								 if (_compareOptions.DB.MemberPrecisionScale == true && i.tbm.PrecisionScaleApplies == true && (i.tbm.Precision != i.etm.Precision || i.tbm.Scale != i.etm.Scale))
									 return true;

								 // Primary-key agreement is skipped for views. The model key must match the
								 // primary-key flag, or sit on an alternate-key column.
								 if (_compareOptions.DB.MemberIsPrimaryKey == true && !a.a.tp.IsView && !(i.tbm.IsPrimaryKey == i.etm.IsKey || (i.tbm.IsAlternateKey && i.etm.IsKey)))
									 return true;

								 // Not reported when the model marks the member as Identity.
								 // Otherwise it is reported when the column is an identity, or is
								 // a primary key whose default matches one of the
								 // IdentityConstraints. For example, an identity column whose
								 // model pattern is None fires here.
								 if (_compareOptions.DB.MemberIsIdentity == true && !(i.etm.StoreGeneratedPattern == HEDMX.GarbelioEDMXTools.StoreGeneratedPatternEnum.Identity
									|| (!i.tbm.IsIdentity && !(i.tbm.IsPrimaryKey && _compareOptions.DB.IdentityConstraints.Any(ic => DBTools.ConstraintEquals(ic, i.tbm.DefaultConstraint)))))
								 )
									 return true;

								 // This check does not depend on any option. A column with no
								 // identity, computed or timestamp flag, and no identity or
								 // computed default constraint, must have the pattern None in the
								 // model. A plain column marked Computed in the model is therefore
								 // reported.
								 if (!i.tbm.IsIdentity
									 && !i.tbm.IsComputed
									 && !i.tbm.IsTimestamp
									 && !_compareOptions.DB.IdentityConstraints.Any(ic => DBTools.ConstraintEquals(ic, i.tbm.DefaultConstraint))
									 && !_compareOptions.DB.ComputedConstraints.Any(ic => DBTools.ConstraintEquals(ic, i.tbm.DefaultConstraint))
									 && i.etm.StoreGeneratedPattern != HEDMX.GarbelioEDMXTools.StoreGeneratedPatternEnum.None
								 )
									 return true;

								 // Computed columns, timestamp columns and columns with a computed
								 // default constraint must be marked Computed in the model.
								 if (_compareOptions.DB.MemberIsComputed == true
										&& (i.tbm.IsComputed
										 || i.tbm.IsTimestamp
										 || _compareOptions.DB.ComputedConstraints.Any(ic => DBTools.ConstraintEquals(ic, i.tbm.DefaultConstraint)))
										&& i.etm.StoreGeneratedPattern != HEDMX.GarbelioEDMXTools.StoreGeneratedPatternEnum.Computed
								 )
									 return true;

								 return false;
							 })
					}).Where(mmm => mmm.d.Any())
					.Select(mmm => new Tuple<DBTable, HEDMX.GarbelioEDMXTools.StoreEntitySet, List<Tuple<DBColumn, HEDMX.GarbelioEDMXTools.StoreMemberProperty>>>(mmm.tp, mmm.es, mmm.d.Select(i => new Tuple<DBColumn, HEDMX.GarbelioEDMXTools.StoreMemberProperty>(i.tbm, i.etm)).ToList())).ToList();
			}
			else
			{
				data = new List<Tuple<DBTable, HEDMX.GarbelioEDMXTools.StoreEntitySet, List<Tuple<DBColumn, HEDMX.GarbelioEDMXTools.StoreMemberProperty>>>>();
			}
			return data;
		}

		
        internal
		
		List<DBProcedure> GetProcsPresentInModel()
		{
			// Present means some model function has the same schema and name, ignoring case. The
			// stable second OrderBy gives schema-then-name order, and sorting before filtering
			// yields the same list as sorting after.
			var data = this._dbProcs
				.OrderBy(fn => fn.ProcedureName)
				.OrderBy(sc => sc.SchemaName)
				.Where(p => _edmxFile.StorageModel.Functions.Any(f => f.Schema.Equals(p.SchemaName, StringComparison.InvariantCultureIgnoreCase) && f.FunctionName.Equals(p.ProcedureName, StringComparison.InvariantCultureIgnoreCase)))
				.ToList();

			return data;
		}

		internal
		
		List<DBProcedure> GetProcsMissingInModel()
		{
			List<DBProcedure> data = null;
			if (_compareOptions.DB.NewProcs)
			{
				// Procedure ignore entries are compared with plain string Equals, so they must
				// match QualifiedName exactly, including case.
				data = this._dbProcs
						.Where(p => _compareOptions.DB.IgnoreProcs.Any(ign => ign.Name.Equals(p.QualifiedName)) == false &&
							_edmxFile.StorageModel.Functions.Any(f => f.Schema.Equals(p.SchemaName, StringComparison.InvariantCultureIgnoreCase) && f.FunctionName.Equals(p.ProcedureName, StringComparison.InvariantCultureIgnoreCase)) == false)
						.OrderBy(fn => fn.ProcedureName)
						.OrderBy(sc => sc.SchemaName)
						.ToList();
			}
			else
			{
				data = new List<DBProcedure>();
			}
			return data;
		}

		internal
		
		List<Tuple<DBProcedure, HEDMX.GarbelioEDMXTools.StoreFunction>> GetProcsDifferentInModel(List<DBProcedure> procsPresentInModel)
		{
			List<Tuple<DBProcedure, HEDMX.GarbelioEDMXTools.StoreFunction>> data = null;
			if (_compareOptions.DB.ChangedProcs)
			{
				// Pairs each procedure with its model function through case-insensitive
				// SchemaTable keys.
				var details = from pp in procsPresentInModel
							  join mp in _edmxFile.StorageModel.Functions on new SchemaTable(pp.SchemaName, pp.ProcedureName) equals new SchemaTable(mp.Schema, mp.FunctionName)
							  select new { pp, mp };

				data = details
					.OrderBy(a => a.pp.SchemaName)
						.ThenBy(a => a.pp.ProcedureName)
						.Where(a =>
					{
						if (_compareOptions.DB.IgnoreProcs.Any(ign => ign.Name.Equals(a.pp.QualifiedName)) == true)
							return false;

						// Composability and built-in status are compared regardless of the
						// options.
						if (a.pp.IsComposable != a.mp.IsComposable)
							return true;

						if (a.pp.IsMSShipped != a.mp.BuiltIn)
							return true;

						if (_compareOptions.DB.ProcReturnType == true && a.pp.ReturnType != a.mp.ReturnType)
							return true;

						// Return-value parameters are excluded from the database count, while the
						// model count is taken as is. For example, a procedure with two inputs and
						// a return value counts as 2.
						if (_compareOptions.DB.ParamCount == true && a.pp.Parameters.Where(pc => !pc.IsReturnValue).Count() != a.mp.Parameters.Count())
							return true;

						// Parameters are paired by escaped database name against model name, so a
						// parameter that exists on only one side is caught only by ParamCount. Any
						// remaining pair that differs in type, or in length or precision and scale
						// where both sides specify them, marks the procedure as different.
						return (from dbParam in a.pp.Parameters
								join modelParam in a.mp.Parameters on dbParam.EscapedParamName equals modelParam.Name
								select new { dbParam, modelParam })
								.OrderBy(e => e.dbParam.ParameterID)
								.Where(f =>
								{
									if (_compareOptions.DB.IgnoreProcParams.Any(igp => igp.Name.Equals(f.dbParam.FullName)))
										return false;

									if (_compareOptions.DB.ParamDataType == true && !f.dbParam.TypeName.Equals(f.modelParam.DataType, StringComparison.InvariantCultureIgnoreCase))
										return true;

									if (_compareOptions.DB.ParamMaxLength == true && f.dbParam.MaxLengthApplies && f.modelParam.MaxLengthSpecified && f.dbParam.MaxLength != f.modelParam.MaxLength)
										return true;

									if (_compareOptions.DB.ParamPrecisionScale == true && f.dbParam.PrecisionScaleApplies && f.modelParam.PrecisionScaleSpecified && (f.dbParam.Precision != f.modelParam.Precision || f.dbParam.Scale != f.modelParam.Scale))
										return true;
                                    
									return false;
								}).Any()
								;
					}).Select(a => new Tuple<DBProcedure, HEDMX.GarbelioEDMXTools.StoreFunction>(a.pp, a.mp)).ToList();
			}
			else
			{
				data = new List<Tuple<DBProcedure, HEDMX.GarbelioEDMXTools.StoreFunction>>();
			}
			return data;
		}

		internal
		
		List<HEDMX.GarbelioEDMXTools.StoreEntityType> GetEntitiesNotInDB()
		{
			List<HEDMX.GarbelioEDMXTools.StoreEntityType> data = null;
			if (_compareOptions.SSDL.TablesNotInDB || _compareOptions.SSDL.ViewsNotInDB)
			{
				data = this._edmxFile.StorageModel.EntityTypes.Where(et =>
				{
					// An entity type with no entity set has no table to look for, so it is
					// skipped.
					if (et.EntitySet == null)
						return false;

					// Keeps views only when ViewsNotInDB is set, and tables only when
					// TablesNotInDB is set.
					if (!(_compareOptions.SSDL.ViewsNotInDB && et.EntitySet.StoreType == HEDMX.GarbelioEDMXTools.StoreTypeEnum.View
						|| _compareOptions.SSDL.TablesNotInDB && et.EntitySet.StoreType == HEDMX.GarbelioEDMXTools.StoreTypeEnum.Table))
						return false;

                    if (_compareOptions.SSDL.IgnoreEntitySets.Any(ies => ies.Name.Equals(et.EntitySet.FullName, StringComparison.InvariantCultureIgnoreCase)))
                        return false;

                    if (_compareOptions.SSDL.IgnoreEntityTypes.Any(iet => iet.Name.Equals(et.FullName, StringComparison.InvariantCultureIgnoreCase)))
                        return false;

                    // Reported when no loaded table or view has the same schema and name, ignoring
                    // case.
                    return this._dbTables.Any(tb => tb.SchemaName.Equals(et.EntitySet.Schema, StringComparison.InvariantCultureIgnoreCase) && tb.TableName.Equals(et.EntitySet.TableName, StringComparison.InvariantCultureIgnoreCase)) == false;
				}).ToList();
			}
			else
			{
				data = new List<HEDMX.GarbelioEDMXTools.StoreEntityType>();
			}
			return data;
		}

		/// <summary>
		/// Gets the list of tables that are defined in both db and the model, but which items in the model
		/// are not defined in the db.
		/// </summary>
		/// <returns>
		/// A tuple list where 
		///		Item1 = StoreEntityType defined in the model and not in the db. (So the EntitySet probably needs to be deleted for that type)
		///		Item2 = The Table defined in the db but not the model
		///		Item3 = A list of members that are missing
		/// </returns>
		internal
		
		List<Tuple<HEDMX.GarbelioEDMXTools.StoreEntityType, DBTable, List<HEDMX.GarbelioEDMXTools.StoreMemberProperty>>> GetEntityMembersNotInDB()
		{
			List<Tuple<HEDMX.GarbelioEDMXTools.StoreEntityType, DBTable, List<HEDMX.GarbelioEDMXTools.StoreMemberProperty>>> data = null;
			if (_compareOptions.SSDL.MembersNotInDB)
			{
				// Joins model entity types that have an entity set to database tables by schema
				// and table name, ignoring case.
				var details = from a in (from ety in _edmxFile.StorageModel.EntityTypes
										 where ety.EntitySet != null
										 select new { ety })
									 join tb in _dbTables on
											new SchemaTable(a.ety.EntitySet.Schema, a.ety.EntitySet.TableName) equals new SchemaTable(tb.SchemaName, tb.TableName)
						  select new { et = a.ety, tb = tb };

				// A model member is reported when it is not ignored and the table's column list
				// has no column of that name, ignoring case. If the table has no _tableMembers
				// entry, every member is reported. Entity types with nothing to report are
				// dropped.
				data = details.Where(a => _compareOptions.SSDL.IgnoreEntitySets.Any(ies => ies.Name.Equals(a.et.EntitySet.FullName, StringComparison.InvariantCultureIgnoreCase)) == false &&
					_compareOptions.SSDL.IgnoreEntityTypes.Any(iet => iet.Name.Equals(a.et.FullName, StringComparison.InvariantCultureIgnoreCase)) == false)
					.Select(a => new
					{
						et = a.et,
						tb = a.tb,
						mp = (from mp in a.et.MemberProperties
							  where _compareOptions.SSDL.IgnoreMembers.Any(im => im.Name.Equals(mp.FullName, StringComparison.InvariantCultureIgnoreCase)) == false
								&& _tableMembers.Any(tm => tm.Key == a.tb && tm.Value.Any(mem => mem.ColName.Equals(mp.Name, StringComparison.InvariantCultureIgnoreCase))) == false
							  select mp).ToList()
					}).Where(mmm => mmm.mp.Any())
					.Select(mmm => new Tuple<HEDMX.GarbelioEDMXTools.StoreEntityType, DBTable, List<HEDMX.GarbelioEDMXTools.StoreMemberProperty>>(mmm.et, mmm.tb, mmm.mp)).ToList();
			}
			else
			{
				data = new List<Tuple<HEDMX.GarbelioEDMXTools.StoreEntityType, DBTable, List<HEDMX.GarbelioEDMXTools.StoreMemberProperty>>>();
			}
			return data;
		}


		
        internal
		
		List<HEDMX.GarbelioEDMXTools.StoreFunction> GetModelFunctionsNotInDB()
		{
            List<HEDMX.GarbelioEDMXTools.StoreFunction> data = null;
			if (_compareOptions.SSDL.ProceduresNotInDB)
			{
				// Built-in functions are never reported. Other functions are reported when no
				// loaded procedure has the same schema and name.
				data = this._edmxFile.StorageModel.Functions.Where
				(fn => fn.BuiltIn == false &&
                    _compareOptions.SSDL.IgnoreFunctions.Any(ign => ign.Name.Equals(fn.FullName, StringComparison.InvariantCultureIgnoreCase)) == false &&
                    this._dbProcs.Any(pr => pr.SchemaName.Equals(fn.Schema, StringComparison.InvariantCultureIgnoreCase) && pr.ProcedureName.Equals(fn.FunctionName, StringComparison.InvariantCultureIgnoreCase)) == false)
				.ToList();
			}
			else
			{
				data = new List<HEDMX.GarbelioEDMXTools.StoreFunction>();
			}
			return data;
		}

		internal
		
		List<HEDMX.GarbelioEDMXTools.StoreAssociationSet> GetAssociationsMissingInDB()
		{
			List<HEDMX.GarbelioEDMXTools.StoreAssociationSet> data = null;
			if (_compareOptions.SSDL.FKsNotInDB)
			{
				// An association set is reported unless some loaded constraint matches it on name,
				// both tables and the ordered column lists. Inferred keys are not searched.
				// Columns are compared as comma-joined strings, so order matters: FK columns A,B
				// do not match model keys B,A. Item1 of each key is the from side and Item2 the to
				// side.
				data = this._edmxFile.StorageModel.AssociationSets.Where
				(
					assoc => _compareOptions.SSDL.IgnoreAssociations.Any(ign => ign.Name.Equals(assoc.FullName, StringComparison.InvariantCultureIgnoreCase)) == false 
						&& this._fkConstraints.Any(fk => fk.ConstraintName.Equals(assoc.Name, StringComparison.InvariantCultureIgnoreCase)
							&& fk.ParentTableSchema.Equals(assoc.FromEntitySet.Schema, StringComparison.InvariantCultureIgnoreCase) && fk.ParentTableName.Equals(assoc.FromEntitySet.TableName, StringComparison.InvariantCultureIgnoreCase)
							&& fk.ReferencedTableSchema.Equals(assoc.ToEntitySet.Schema, StringComparison.InvariantCultureIgnoreCase) && fk.ReferencedTableName.Equals(assoc.ToEntitySet.TableName, StringComparison.InvariantCultureIgnoreCase)
							&& fk.ParentColumns.Count == assoc.Keys.Count() && fk.ReferencedColumns.Count == assoc.Keys.Count()
							&& string.Join(",", fk.ParentColumns).Equals(string.Join(",", assoc.Keys.Select(kn => kn.Item1.Name)), StringComparison.InvariantCultureIgnoreCase)
							&& string.Join(",", fk.ReferencedColumns).Equals(string.Join(",", assoc.Keys.Select(kn => kn.Item2.Name)), StringComparison.InvariantCultureIgnoreCase)
						) == false
					)
				.ToList();
			}
			else
			{
				data = new List<HEDMX.GarbelioEDMXTools.StoreAssociationSet>();
			}
			return data;
		}

		#endregion

		#region Fk Checks

		internal 
		
		List<DBForeignKey> GetFKsMissingInModel()
		{
			List<DBForeignKey> data = null;
			if (_compareOptions.DB.NewFKs)
			{
				// Takes the union with the inferred keys, or with an empty list when
				// InferForeignKeys has not run. Union drops duplicates according to DBForeignKey
				// equality.
				var details = this._fkConstraints.Union(this._inferredFKs ?? new List<DBForeignKey>());
				// A key is reported when its constraint name is not ignored and no association set
				// matches it under the same name, table and ordered-column rules as
				// GetAssociationsMissingInDB.
				data = details
					.Where(fk => _compareOptions.DB.IgnoreFKs.Any(ign => ign.Name.Equals(fk.ConstraintName, StringComparison.InvariantCultureIgnoreCase)) == false &&
						_edmxFile.StorageModel.AssociationSets.Any(assoc => fk.ConstraintName.Equals(assoc.Name, StringComparison.InvariantCultureIgnoreCase)
							&& fk.ParentTableSchema.Equals(assoc.FromEntitySet.Schema, StringComparison.InvariantCultureIgnoreCase) && fk.ParentTableName.Equals(assoc.FromEntitySet.TableName, StringComparison.InvariantCultureIgnoreCase)
							&& fk.ReferencedTableSchema.Equals(assoc.ToEntitySet.Schema, StringComparison.InvariantCultureIgnoreCase) && fk.ReferencedTableName.Equals(assoc.ToEntitySet.TableName, StringComparison.InvariantCultureIgnoreCase)
							&& fk.ParentColumns.Count == assoc.Keys.Count() && fk.ReferencedColumns.Count == assoc.Keys.Count()
							&& string.Join(",", fk.ParentColumns).Equals(string.Join(",", assoc.Keys.Select(kn => kn.Item1.Name)), StringComparison.InvariantCultureIgnoreCase)
							&& string.Join(",", fk.ReferencedColumns).Equals(string.Join(",", assoc.Keys.Select(kn => kn.Item2.Name)), StringComparison.InvariantCultureIgnoreCase)
						) == false)
					.ToList();
			}
			else
			{
				data = new List<DBForeignKey>();
			}
			return data;
		}

		#endregion

		#region Reload DB Data

		
        internal
		
		void LoadSchemas()
		{
			// Each Load method replaces one field with a fresh read. The grouped dictionaries
			// change only when SplitMembersAndFKs runs again.
			this._schemas = DBSchema.GetDBSchemas(this.ConnectString, this.DBServerVersion);
		}

		internal
		
		void LoadTables()
		{
			this._dbTables = DBTable.GetDBTables(this.ConnectString, this.DBServerVersion, true, true);
		}

		internal
		
		void LoadMembers()
		{
			this._columns = DBColumn.GetTableColumns(this.ConnectString, null, this.DBServerVersion);
		}

		internal
		
		void LoadForeignKeys()
		{
			this._fkConstraints = DBForeignKey.GetTableForeignKeys(this.ConnectString, null, this.DBServerVersion);
		}

		internal
		
		void SplitMembersAndFKs()
		{
			// Without loaded tables nothing is built, and the dictionaries keep their previous
			// values.
			if (_dbTables != null)
			{
				// The dictionaries are recreated on each call, so running this after a reload
				// discards the old groups.
				this._tableMembers = new Dictionary<DBTable, List<DBColumn>>();
				this._tableFKs = new Dictionary<DBTable, List<DBForeignKey>>();
				foreach (DBTable table in _dbTables)
				{
					if (this._columns != null)
						_tableMembers.Add(table, _columns.Where(c => c.SchemaName == table.SchemaName && c.TableName == table.TableName).ToList());

					// Views get no entry, and no table gets one if foreign keys were not loaded.
					// InferForeignKeys indexes _tableFKs for every non-view candidate, so the
					// lookup throws unless LoadForeignKeys ran before this.
					if (table.IsView == false && this._fkConstraints != null)
					{
						// Collects the keys where the table is the parent side or the referenced
						// side. Union keeps a self-referencing key only once.
						var data = this._fkConstraints.Where(fk => fk.ParentTableSchema.Equals(table.SchemaName, StringComparison.InvariantCultureIgnoreCase) && fk.ParentTableName.Equals(table.TableName, StringComparison.InvariantCultureIgnoreCase))
								.Union(this._fkConstraints.Where(fk => fk.ReferencedTableSchema.Equals(table.SchemaName, StringComparison.InvariantCultureIgnoreCase) && fk.ReferencedTableName.Equals(table.TableName, StringComparison.InvariantCultureIgnoreCase)))
								.ToList();
						_tableFKs.Add(table, data);
					}
				}
			}
		}

		internal
		
		void LoadStoredProcsFunctions()
		{
			this._dbProcs = DBProcedure.GetProcedures(this.ConnectString, this.DBServerVersion);
		}

		#endregion

		#region Properties
		
		/// <summary>
		/// Null until SplitMembersAndFKs runs. Tables, Schemas and Procedures likewise return null
		/// until their Load method runs.
		/// </summary>
		public Dictionary<DBTable, List<DBColumn>> TableMembers
		{
			get
			{
				return this._tableMembers;
			}
			private set { }
		}
		
		public Dictionary<DBTable, List<DBForeignKey>> TableFKConstraints
		{
			get
			{
				return this._tableFKs;
			}
			private set { }
		}



		
		public IEnumerable<DBTable> Tables
		{
			get
			{
				return _dbTables;
			}
			private set { }
		}

		
		public IEnumerable<DBSchema> Schemas
		{
			get
			{
				return _schemas;
			}
			private set { }
		}

		
		public IEnumerable<DBProcedure> Procedures
		{
			get
			{
				return _dbProcs;
			}
			private set { }
		}
		#endregion
        
        #region Inferred FK's
        
        internal
		
        List<DBForeignKey> InferForeignKeys()
        {
			bool inferForTables = _compareOptions.DB.InferForeignKeyConstraintsForTables;
			bool inferForViews = _compareOptions.DB.InferForeignKeyConstraintsForViews;
			bool inferPKPrefix = _compareOptions.DB.InferFKsWithPKTablePrefix;
			bool inferUsingUnderscore = _compareOptions.DB.InferredFKsUseUnderscoreSeparator;
			bool inferPKToPK = _compareOptions.DB.InferOneToOneFKs;
			bool inferUsingRegex = _compareOptions.DB.InferUsingRegexMatching;
			Regex fkRegex = null;
			string fkRegexReplacement = null;
			bool ignorePKTable = false;
			Regex pkRegex = null;
			string pkRegexReplacement = null;
			// In regex mode both patterns are built once, ignoring case. An invalid pattern is
			// rethrown, wrapped with a message naming the side that failed.
			if (inferUsingRegex)
            {
                try
                {
                    fkRegex = new Regex(_compareOptions.DB.InferFKSideRegexMatch
                        , RegexOptions.IgnoreCase | RegexOptions.Compiled);
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to initialize regex parser for FK matching.", ex);
                }

                fkRegexReplacement = _compareOptions.DB.InferFKSideRegexReplacement;
				// A %fktable% token makes the FK replacement depend on each candidate table, so it
				// is expanded per candidate below.
				if (fkRegexReplacement.Contains("%fktable%"))
					ignorePKTable = true;
                
                try
                {
                    pkRegex = new Regex(_compareOptions.DB.InferPKSideRegexMatch
                        , RegexOptions.IgnoreCase | RegexOptions.Compiled);
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to initialize regex parser for PK matching.", ex);
                }

                pkRegexReplacement = _compareOptions.DB.InferPKSideRegexReplacement;
            }

			List<DBForeignKey> inferredFKs = new List<DBForeignKey>();
			if (inferForTables || inferForViews)
			{
				// Each selected table in turn is treated as the referenced, primary-key side.
				foreach (var t in _tableMembers.Where(t => inferForTables && !t.Key.IsView || inferForViews && t.Key.IsView))
				{
					// The prefix is the table name, plus an underscore when
					// InferredFKsUseUnderscoreSeparator is set, but only when
					// InferFKsWithPKTablePrefix is false; when that option is true the prefix is
					// empty. For example, table Customer with key Id int, the option false and
					// underscore on gives Customer_Id:int.
					string pkPrefix = (!inferPKPrefix ? t.Key.TableName : string.Empty) + (!inferPKPrefix && inferUsingUnderscore != false ? "_" : string.Empty);
					string pkRegexReplace = (inferUsingRegex ? pkRegexReplacement.Replace("%pktable%", t.Key.TableName) : string.Empty);
					string fkRegexReplace = (inferUsingRegex ? fkRegexReplacement.Replace("%pktable%", t.Key.TableName) : string.Empty);
					var pkTable = t.Key;
					// Uses the primary key columns, or the alternate key columns when the table
					// has none.
					var pkMembers = t.Value.Where(m => m.IsPrimaryKey).ToList();
					if (pkMembers.Any() == false)
					{
						// Fall back to using alt keys instead.
						pkMembers.AddRange(t.Value.Where(m => m.IsAlternateKey));
					}
					var pkMemberNames = pkMembers.Select(c => c.ColName).ToList();
					// Each key column becomes name:type. In regex mode, key columns the PK pattern
					// does not match are dropped, so the count test below skips the table unless
					// every key column matches.
					var pkMemberDesc = inferUsingRegex ? pkMembers.Where(m => pkRegex.IsMatch(m.ColName)).Select(kt => pkRegex.Replace(kt.ColName, pkRegexReplace) + ":" + kt.TypeName).ToList()
						: pkMembers.Select(kt => pkPrefix + kt.ColName + ":" + kt.TypeName).ToList();

					if (pkMembers.Any() && pkMemberDesc.Count == pkMembers.Count)
					{
						// Candidates are other tables of the selected kinds whose columns produce
						// every PK description; primary keys are left out unless InferOneToOneFKs
						// is set. There are three forms: plain names, names rewritten with a fixed
						// FK replacement, or names rewritten with a replacement that also names
						// the candidate table. For example, Order with Customer_Id int matches
						// Customer_Id:int.
						var fkCandidateTables = inferUsingRegex == false ? _tableMembers.Where(ft => (inferForTables && !ft.Key.IsView || inferForViews && ft.Key.IsView) && ft.Key != pkTable && ft.Value.Where(k => inferPKToPK || !k.IsPrimaryKey).Select(kt => kt.ColName + ":" + kt.TypeName).Intersect(pkMemberDesc).Count() == pkMemberDesc.Count)
								: inferUsingRegex == true && ignorePKTable == false ? _tableMembers.Where(ft => (inferForTables && !ft.Key.IsView || inferForViews && ft.Key.IsView) && ft.Key != pkTable && ft.Value.Where(k => inferPKToPK || !k.IsPrimaryKey).Where(m => fkRegex.IsMatch(m.ColName)).Select(kt => fkRegex.Replace(kt.ColName, fkRegexReplace) + ":" + kt.TypeName).Intersect(pkMemberDesc).Count() == pkMemberDesc.Count)
								: _tableMembers.Where(ft => (inferForTables && !ft.Key.IsView || inferForViews && ft.Key.IsView) && ft.Key != pkTable && ft.Value.Where(k => inferPKToPK || !k.IsPrimaryKey).Where(m => fkRegex.IsMatch(m.ColName)).Select(kt => fkRegex.Replace(kt.ColName, fkRegexReplacement.Replace("%pktable%", pkTable.TableName).Replace("%fktable%", ft.Key.TableName)) + ":" + kt.TypeName).Intersect(pkMemberDesc).Count() == pkMemberDesc.Count);
						foreach (var fkTable in fkCandidateTables)
						{
							if (inferUsingRegex && ignorePKTable)
							{
								fkRegexReplace = fkRegexReplacement.Replace("%pktable%", pkTable.TableName).Replace("%fktable%", fkTable.Key.TableName);
							}
							// FK columns are all candidate columns whose description appears among
							// the PK descriptions. Primary keys are not excluded at this step.
							var fkMembers = (inferUsingRegex == false ? fkTable.Value.Where(c => pkMemberDesc.Contains(c.ColName + ":" + c.TypeName))
                                : fkTable.Value.Where(c => pkMemberDesc.Contains(fkRegex.Replace(c.ColName, fkRegexReplace) + ":" + c.TypeName))).ToList();
							var fkMemberNames = fkMembers.Select(c => c.ColName).ToList();
							// Skipped when a non-view candidate already has a key, in either
							// direction, whose parent columns overlap these columns.
							if (fkTable.Key.IsView || this._tableFKs[fkTable.Key].Any(k => k.ParentColumns.Intersect(fkMemberNames).Any()) == false)
							{
								// Also skipped when a loaded constraint already links the two
								// tables on these columns in either direction. Column names
								// compare ignoring case here, while schema and table names use ==.
								if (this._fkConstraints.Any(k => k.ParentTableSchema == fkTable.Key.SchemaName && k.ParentTableName == fkTable.Key.TableName
                                    && k.ParentColumns.Intersect(fkMemberNames, StringComparer.InvariantCultureIgnoreCase).Count() == pkMembers.Count()
									&& k.ReferencedTableSchema == pkTable.SchemaName && k.ReferencedTableName == pkTable.TableName && k.ReferencedColumns.Intersect(pkMemberNames, StringComparer.InvariantCultureIgnoreCase).Count() == pkMembers.Count()) == false
									&& this._fkConstraints.Any(k => k.ParentTableSchema == pkTable.SchemaName && k.ParentTableName == pkTable.TableName
                                    && k.ParentColumns.Intersect(pkMemberNames, StringComparer.InvariantCultureIgnoreCase).Count() == pkMembers.Count()
									&& k.ReferencedTableSchema == fkTable.Key.SchemaName && k.ReferencedTableName == fkTable.Key.TableName && k.ReferencedColumns.Intersect(fkMemberNames, StringComparer.InvariantCultureIgnoreCase).Count() == pkMembers.Count()) == false
								)
								{
									// The name joins FKI_, the FK table, the PK table and the FK
									// columns with underscores, so Order, Customer and Customer_Id
									// give FKI_Order_Customer_Customer_Id.
									inferredFKs.Add(new DBForeignKey()
									{
										ConstraintName = "FKI_" + fkTable.Key.TableName + "_" + pkTable.TableName + "_" + string.Join("_", fkMembers.Select(n => n.ColName).ToArray()),
										ParentTableSchema = fkTable.Key.SchemaName,
										ParentTableName = fkTable.Key.TableName,
										ParentColumns = fkMemberNames,
										ReferencedTableSchema = pkTable.SchemaName,
										ReferencedTableName = pkTable.TableName,
										ReferencedColumns = pkMemberNames,
										IsInferred = true
									});
								}
							}
						}
					}
				}
			}
			// Stored so that GetFKsMissingInModel reports inferred keys. Each call replaces the
			// previous set.
			this._inferredFKs = inferredFKs;
			return inferredFKs;

		}

		#endregion

		#region Private Classes
		/// <summary>
		/// A join key for a schema and table name pair. Two keys are equal when both names match,
		/// ignoring case.
		/// </summary>
		private class SchemaTable
		{
			public SchemaTable(string schemaName, string tableName)
			{
				this.SchemaName = schemaName;
				this.TableName = tableName;
			}

			public string SchemaName { get; set; }
			public string TableName { get; set; }

			public override bool Equals(object obj)
			{
				if (obj is SchemaTable)
				{
					SchemaTable s = (SchemaTable)obj;
					return this.SchemaName.Equals(s.SchemaName, StringComparison.InvariantCultureIgnoreCase)
						&& this.TableName.Equals(s.TableName, StringComparison.InvariantCultureIgnoreCase);
				}
				else
				{
					// Any other object falls back to reference equality.
					return base.Equals(obj);
				}
			}

			public override int GetHashCode()
			{
				// Lower-casing both names keeps the hashes equal for keys that Equals treats as
				// equal, which the hash-based joins rely on. Null names would throw here.
				return (this.SchemaName.ToLower() + "." + this.TableName.ToLower()).GetHashCode();
			}

		}
		#endregion


	}
}
