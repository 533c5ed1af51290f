using System;
using System.Collections.Generic;
using System.Linq;

namespace Garbelio.DBMLTools.Runtime
{
    /// <summary>
    /// A foreign key constraint in the database ('sys.foreign_keys'). Table names are qualified
    /// ("dbo.Orders"), as the mapping names them.
    /// </summary>
    class DBForeignKey
    {
        public string ParentTableName { get; set; }
        public string ReferencedTableName { get; set; }
        /// <summary>
        /// True when the constraint is on the table that was asked for, false when it only
        /// references that table.
        /// </summary>
        public bool IsForeignKey { get; set; }

        /// <summary>
        /// Returns the FK constraints that either are on or reference the table.
        /// </summary>
        public static List<DBForeignKey> GetTableForeignKeys(DBSchemaDataContext dc, string qualifiedTableName, DBServerVersion dbServerVersion)
        {
            string schemaName = null, tableName = null;
            NameTools.UnQualifyTableName(qualifiedTableName, out schemaName, out tableName);

            if (dbServerVersion == DBServerVersion.SQL2005 || dbServerVersion == DBServerVersion.SQL2008)
            {
                return (from fk in dc.SysForeignKeys
                        join po in dc.SysObjects on fk.ParentObjectID equals po.ObjectID
                        join ps in dc.SysSchemas on po.SchemaID equals ps.SchemaID
                        join ro in dc.SysObjects on fk.ReferencedObjectID equals (int?)ro.ObjectID
                        join rs in dc.SysSchemas on ro.SchemaID equals rs.SchemaID
                        where (po.Name == tableName && ps.Name == schemaName) || (ro.Name == tableName && rs.Name == schemaName)
                        select new { ParentName = po.Name, ParentSchema = ps.Name, ReferencedName = ro.Name, ReferencedSchema = rs.Name }
                    ).ToList()
                    .Select(r => new DBForeignKey
                    {
                        ParentTableName = NameTools.QualifyTableName(r.ParentSchema, r.ParentName)
                      , ReferencedTableName = NameTools.QualifyTableName(r.ReferencedSchema, r.ReferencedName)
                      , IsForeignKey = r.ParentName == tableName && r.ParentSchema == schemaName
                    }).ToList();
            }
            else if (dbServerVersion == DBServerVersion.SQL2000)
            {
                // SQL Server 2000 keeps one sysforeignkeys row per key column, so the rows are
                // made distinct per constraint.
                return (from fk in dc.oldSysForeignKeys
                        join po in dc.oldSysObjects on fk.fkeyid equals po.id
                        join pu in dc.oldSysUsers on po.uid equals pu.uid
                        join ro in dc.oldSysObjects on fk.rkeyid equals ro.id
                        join ru in dc.oldSysUsers on ro.uid equals ru.uid
                        where (po.name == tableName && pu.name == schemaName) || (ro.name == tableName && ru.name == schemaName)
                        select new { fk.constid, ParentName = po.name, ParentSchema = pu.name, ReferencedName = ro.name, ReferencedSchema = ru.name }
                    ).ToList().Distinct()
                    .Select(r => new DBForeignKey
                    {
                        ParentTableName = NameTools.QualifyTableName(r.ParentSchema, r.ParentName)
                      , ReferencedTableName = NameTools.QualifyTableName(r.ReferencedSchema, r.ReferencedName)
                      , IsForeignKey = r.ParentName == tableName && r.ParentSchema == schemaName
                    }).ToList();
            }
            else
            {
                throw new NotImplementedException("Unsupported database version.");
            }
        }
    }
}
