/*
 * Reads the tables and views of a SQL Server database from its system catalog and turns each one
 * into a DBTable, which can then add a matching Table element to a DBML document. GetDBTables and
 * GetSchemaUserTables pick a LINQ to SQL query by server version and throw for versions they don't
 * handle. The connection-string overload of GetDBTables opens its own DBSchemaDataContext and
 * delegates to the DataContext overload. AddToDBML derives member and type names from
 * NamePreferences and suffixes counters until neither name clashes with elements already in the
 * document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;
using System.Xml;

using BrinoTia;

namespace DradeTec
{
    /// <summary>
    /// This class represents table records in the database ('sys.objects' AND 'sys.schemas').
    /// </summary>
    class DBTable
    {
        /// <summary>
        /// Only GetSchemaUserTables fills this, from the object id or the SQL 2000 id column.
        /// </summary>
        public int TableID { get; set; }
        public string TableName { get; set; }
        public string SchemaName { get; set; }
        /// <summary>
        /// Filled by counting the object's rows in the column catalog; the SQL 2005/2008 branch of
        /// GetSchemaUserTables leaves it at 0.
        /// </summary>
        public int ColumnCount { get; set; }
        /// <summary>
        /// Catalog type code: "U" for a user table, "V" for a view.
        /// </summary>
        public string DBType { get; set; }

        public bool IsView
        {
            // An exact comparison, so it depends on the code having no padding; GetDBTables trims
            // it for that reason.
            get { return DBType == "V"; }
        }

        /// <summary>
        /// The table's MS_Description extended property, read by GetDBTables.
        /// </summary>
        public string DescriptionText { get; set; }

        /// <summary>
        /// Always computed from SchemaName and TableName; the setter discards whatever is assigned.
        /// </summary>
        public string QualifiedTableName
        {
            get
            {
                return NameTools.QualifyTableName(SchemaName, TableName);
            }
            set { }
        }


        public string DisplayName
        {
            get
            {
                // A view gets QualifiedTableName followed by " (view)"; a table gets the qualified
                // name unchanged.
                return QualifiedTableName + (DBType == "V" ? " (view)" : String.Empty);
            }
            private set { }
        }


        public string GetMemberName(NamePreferences namePrefs)
        {
            string tableIdentifier = null;
            // With FullyQualifiedName set, schema "Sales" and table "Orders" become "Sales_Orders"
            // before NameTools.MemberName applies the entity-set preferences.
            if (namePrefs.EntitySetPrefs.FullyQualifiedName)
            {
                tableIdentifier = SchemaName + "_" + TableName;
            }
            else
            {
                tableIdentifier = TableName;
            }
            return NameTools.MemberName(tableIdentifier, namePrefs.EntitySetPrefs, null, NameContextEnum.TableName);
        }


        public string GetTypeName(NamePreferences namePrefs)
        {
            string tableIdentifier = null;
            // Uses EntityTypePrefs, independent of the entity-set setting, so the type can be
            // qualified while the member is not, or the reverse.
            if (namePrefs.EntityTypePrefs.FullyQualifiedName)
            {
                tableIdentifier = SchemaName + "_" + TableName;
            }
            else
            {
                tableIdentifier = TableName;
            }
            return NameTools.MemberName(tableIdentifier, namePrefs.EntityTypePrefs, null, NameContextEnum.TypeName);
        }


        public bool IsNew { get; set; }
        public bool Create { get; set; }


        // Returns unique Member name for the new Table element
        public void AddToDBML(XmlDocument dbmlDoc, XmlNamespaceManager nsm, bool schemaLessMode, NamePreferences namePrefs, out string memberName, out string typeName)
        {
            // Requires dbmlDoc to have a root element and nsm to map the "dbml" prefix; both out
            // values are final only after the clash loops below.
            memberName = GetMemberName(namePrefs);
            // Make sure it's unique
            int counter = 1;
            string unique = memberName;
            // Each candidate is the base plus the counter: if "Orders" is taken it tries
            // "Orders1", then "Orders2", and so on until no Table carries that Member.
            while (dbmlDoc.DocumentElement.SelectSingleNode("dbml:Table[@Member='" + unique + "']", nsm) != null)
            {
                unique = memberName + counter.ToString();
                counter++;
            }
            memberName = unique;
            XmlElement tableEl = dbmlDoc.CreateElement("Table", nsm.LookupNamespace("dbml"));
            // Schemaless mode drops the schema and escapes just the table name; otherwise the
            // schema-qualified name is written.
            tableEl.SetAttribute("Name", schemaLessMode ? NameTools.EscapeName(TableName) : QualifiedTableName);
            tableEl.SetAttribute("Member", memberName);

            // Create a Type child element
            typeName = GetTypeName(namePrefs);
            counter = 1;
            // Here the counter is appended to the running name, so "Order" taken gives "Order1",
            // and if that is taken too, "Order12". Only Type elements nested in Table elements are
            // checked.
            while (dbmlDoc.DocumentElement.SelectSingleNode("dbml:Table/dbml:Type[@Name='" + typeName + "']", nsm) != null)
            {
                typeName += counter.ToString();
                counter++;
            }
            XmlElement typeEl = dbmlDoc.CreateElement("Type", nsm.LookupNamespace("dbml"));
            typeEl.SetAttribute("Name", typeName);
            // Add Type to Table
            tableEl.AppendChild(typeEl);

            // Appending to the root makes this table visible to later calls, so repeated calls on
            // the same document keep names distinct.
            dbmlDoc.DocumentElement.AppendChild(tableEl);
        }


        /// <summary>
        /// Creates and returns a List of DBTable objects - one for each table or view in the database that's attached to the specified DataContext.
        /// </summary>
        /// <param name="dc">DataContext attached to queryable db.</param>
        /// <param name="dbServerVersion">Target DB Schema version.</param>
        /// <param name="includeTables">Whether to include tables in the output list.</param>
        /// <param name="includeViews">Whether to include views in the output list.</param>
        /// <returns>List of DBTable objects.</returns>
        public static List<DBTable> GetDBTables(DBSchemaDataContext dc, DBServerVersion dbServerVersion, bool includeTables, bool includeViews)
        {
            // SQL Server 2005 and later, and Azure, share the sys.objects and sys.schemas catalog;
            // 2000 is read through the older system tables on the other branch.
            if (dbServerVersion == DBServerVersion.SQL2005 || dbServerVersion == DBServerVersion.SQL2008 || dbServerVersion == DBServerVersion.SQLAzure || dbServerVersion == DBServerVersion.SQL2012 || dbServerVersion == DBServerVersion.SQL2014)
            {
                // The whole query, including both correlated subqueries, is translated to SQL and
                // run by ToList while dc is still open.
                return (from tbl in dc.SysObjects
                        join sch in dc.SysSchemas
                        on tbl.SchemaID equals sch.SchemaID
                        where (includeTables == true && tbl.Type == "U" || includeViews == true && tbl.Type == "V")
                        select new DBTable
                        {
                            TableName = tbl.Name
                          , SchemaName = sch.Name
                          , DBType = tbl.Type.Trim()
                          , ColumnCount = (from sc in dc.SysColumns where sc.ObjectID == tbl.ObjectID select sc.ColumnID).Count()
                          , DescriptionText = (from ep in dc.SysExtendedProperties where ep.Class == 1 && ep.MajorID == tbl.ObjectID && ep.MinorID == 0 && ep.Name == "MS_Description" select (string)ep.Value).FirstOrDefault()
                        }
                    ).ToList();
            }
            else if (dbServerVersion == DBServerVersion.SQL2000) // Sql Server 2000
            {
                // SQL 2000 has no schemas, so the owner from sysusers becomes SchemaName and
                // DescriptionText stays null.
                return (from tbl in dc.oldSysObjects
                        join sch in dc.oldSysUsers
                        on tbl.uid equals sch.uid
                        where
                        (
                            (includeTables == true && tbl.xtype == "U")
                            ||
                            (includeViews == true && tbl.xtype == "V" && tbl.status >= 0)
                        )
                        select new DBTable
                        {
                            TableName = tbl.name
                          , SchemaName = sch.name
                          , DBType = tbl.xtype.Trim()
                          , ColumnCount = (from sc in dc.oldSysColumns where sc.id == tbl.id select sc.colid).Count()
                        }
                    ).ToList();
            }
            else
            {
                // Only the listed server versions are read; any other value ends the call here
                // rather than returning an empty list.
                throw new NotImplementedException("Unsupported database version.");
            }

        }


        /// <summary>
        /// Opens and disposes its own context and returns both tables and views in one schema,
        /// matched by SchemaID or, on SQL 2000, by owner uid. Versions other than 2005, 2008 and
        /// 2000 throw.
        /// </summary>
        public static List<DBTable> GetSchemaUserTables(string connectString, int schemaID, DBServerVersion dbServerVersion)
        {
            using (DBSchemaDataContext dc = new DBSchemaDataContext(connectString))
            {
                if (dbServerVersion == DBServerVersion.SQL2005 || dbServerVersion == DBServerVersion.SQL2008)
                {
                    return (from tbl in dc.SysObjects
                            join sch in dc.SysSchemas
                            on tbl.SchemaID equals sch.SchemaID
                            where (tbl.SchemaID == schemaID
                                    &&
                                    (tbl.Type == "U" || tbl.Type == "V")
                                  )
                            select new DBTable
                            {
                                // This branch sets no ColumnCount, so it stays 0.
                                TableID = tbl.ObjectID
                              , TableName = tbl.Name
                              , SchemaName = sch.Name
                              , DBType = tbl.Type.Trim()
                            }
                    ).ToList();
                }
                else if (dbServerVersion == DBServerVersion.SQL2000)
                {
                    return (from tbl in dc.oldSysObjects
                            join sch in dc.oldSysUsers
                            on tbl.uid equals sch.uid
                            where (
                                    (tbl.xtype == "U" || tbl.xtype == "V")
                                    && tbl.status >= 0
                                    && tbl.uid == schemaID
                                  )
                            select new DBTable
                            {
                                TableID = tbl.id
                              , TableName = tbl.name
                              , SchemaName = sch.name
                              , DBType = tbl.xtype
                              , ColumnCount = (from sc in dc.oldSysColumns where sc.id == tbl.id select sc.colid).Count()
                            }
                    ).ToList();
                }
                else
                {
                    throw new NotImplementedException("Unsupported database version.");
                }
            }
        }


        public static List<DBTable> GetDBTables(string connectString, DBServerVersion dbServerVersion, bool includeTables, bool includeViews)
        {
            try
            {
                // ToList inside the called overload materialises the rows before the using block
                // disposes the context.
                using (DBSchemaDataContext dc = new DBSchemaDataContext(connectString))
                {
                    return GetDBTables(dc, dbServerVersion, includeTables, includeViews);
                }
            }
            catch (Exception e)
            {
                // Any failure from connecting or querying is passed on to the caller.
                throw e;
            }
        }

    }

}
