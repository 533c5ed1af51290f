#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.Linq;
using System.Data.SqlTypes;


#endregion

namespace IxroTro
{
	/// <summary>
	/// Contains information of a database table, such as columns, indexes, foreign keys.
	/// </summary>
	internal class DBTableInfo
	{

        public DBTableInfo() { }



		#region Public Members

		/// <summary>
		/// Name of the table.
		/// </summary>
		public string TableName { get; set; }

		/// <summary>
		/// Created date.
		/// </summary>
		public DateTime CreatedDateTime { get; set; }

		/// <summary>
		/// Modified date.
		/// </summary>
		public DateTime ModifiedDateTime { get; set; }

		/// <summary>
		/// Maximum record size, in SQL the sum of each column's max size.
		/// </summary>
		public int MaxRecordSize { get; set; }

		/// <summary>
		/// Contains number of rows and table size in KB.
		/// </summary>
		public spSpaceUsedResult SpaceUsed { get; set; }



		/// <summary>
		/// List of all the columns in the table.
		/// </summary>
		public List<DBColumn> Columns { get; set; }

		/// <summary>
		/// List of all the indexes in the table.
		/// </summary>
		public List<DBIndex> Indexes { get; set; }


		/// <summary>
		/// List of all the Foreign Key relations in the table.
		/// </summary>
		public List<DBForeignKey> ForeignKeys { get; set; }

		#endregion




		#region Public Methods

		/// <summary>
		/// Gets information about the table and all it's columns, indexes and foreign keys.
		/// </summary>
		/// <param name="connectString">Connection string to the database.</param>
		/// <param name="qualifiedTableName">The name of the table.</param>
		/// <returns>DBTableInfo containing information about the table.</returns>
		public static DBTableInfo GetTableInfo(string connectString, string qualifiedTableName, DBServerVersion dbServerVersion)
		{
			string schemaName = "";
			string tableName = "";
			// The qualified name is split so that both the schema and the table name must match
			// below.
			NameTools.UnQualifyTableName(qualifiedTableName, out schemaName, out tableName);

			DBTableInfo tInfo;
			ISingleResult<spSpaceUsedResult> spaceUsed;

			using (DBSchemaDataContext dbc = new DBSchemaDataContext(connectString))
			{
				tInfo = null;

    			// From 2005 on the table's schema is matched through SysSchemas; SQL2000 has no
    			// schemas, so its owner is matched through oldSysUsers by uid instead.
    			if (dbServerVersion == DBServerVersion.SQL2005 
				    || dbServerVersion == DBServerVersion.SQL2008 
				    || dbServerVersion == DBServerVersion.SQLAzure 
				    || dbServerVersion == DBServerVersion.SQL2012
				    || dbServerVersion == DBServerVersion.SQL2014)
				{

					 // The filter and projection run as one query; ToList then brings the rows
					 // over, and the first match is taken in memory.
					 tInfo = dbc.SysObjects.Join(dbc.SysSchemas, so => so.SchemaID, ss => ss.SchemaID, (so, ss) => new { so, ss })
					   .Where(ei => ei.so.Name == tableName && ei.ss.Name == schemaName)
					   .Select(ei => new DBTableInfo
								{
									TableName = ei.so.Name,
									CreatedDateTime = ei.so.CreateDate,
									ModifiedDateTime = ei.so.ModifyDate
								})
								.ToList()
						.FirstOrDefault();
				}
				else if (dbServerVersion == DBServerVersion.SQL2000)
				{
					tInfo = dbc.oldSysObjects.Join(dbc.oldSysUsers, so => so.uid, ss => ss.uid, (so, ss) => new { so, ss })
					   .Where(ei => ei.so.name == tableName && ei.ss.name == schemaName)
					   .Select(ei => new DBTableInfo
								{
									TableName = ei.so.name,
									CreatedDateTime = ei.so.crdate,
									ModifiedDateTime = ei.so.refdate.HasValue ? ei.so.refdate.Value : ei.so.crdate
								})
								.ToList()
						.FirstOrDefault();
				}
				else
				{
					// Any other version value throws before spSpaceUsed or the column, index and
					// key lookups run.
					throw new NotImplementedException("Unsupported database version.");
				}

				// When no table matches, null is returned.
				if (tInfo == null)
				{
					return null;
				}

                // The qualified name is passed here, as in the three lookups below.
                spaceUsed = dbc.spSpaceUsed(qualifiedTableName, "false");



                // fill in missing info
                tInfo.SpaceUsed = spaceUsed.FirstOrDefault();

                // These run inside the using block because they share the open dbc.
                tInfo.Columns = DBColumn.GetTableColumns(dbc, qualifiedTableName, dbServerVersion);
                tInfo.Indexes = DBIndex.GetTableIndexes(dbc, qualifiedTableName, dbServerVersion);
                tInfo.ForeignKeys = DBForeignKey.GetTableForeignKeys(dbc, qualifiedTableName, dbServerVersion);

                // Sum of each column's MaxLength, e.g. columns of 4, 100 and 8 give 112; a table
                // with no columns gives 0.
                tInfo.MaxRecordSize = tInfo.Columns.Select(ci => ci.MaxLength).Sum(ml => ml);
			}

			return tInfo;
		}

		#endregion




	}
}
