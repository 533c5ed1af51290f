/*
 * Holds SQL Server helpers for reading a database schema: checking a connection string and finding
 * the server version, mapping SQL type names to CLR type name strings and back, looking up the
 * database name and collation, and parsing column default constraints. ValidateConnectString loops
 * until a DBSchemaDataContext connects and reports a supported version, and shows PasswordDialog
 * after each failed attempt so the user can edit the string. The constraint helpers build on one
 * another: TrimConstraint strips parentheses and quotes, ConstraintEquals compares trimmed values,
 * and ConstantConstraint checks a trimmed value against a column type. DBIndex reads index key
 * columns from the catalog views, or from the older system tables for SQL2000.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnvDTE80;
using System.Windows.Forms;
using System.Data.Linq.Mapping;
using System.IO;
using System.Data.Linq;



namespace IxroTro
{
    /// <summary>
    /// All members are static and share no state; each query helper either opens and disposes its
    /// own DBSchemaDataContext or uses one the caller owns.
    /// </summary>
    class DBTools
    {
        /// <summary>
        /// Rewrites a connection string only when it has both AttachDbFilename and the
        /// |DataDirectory| token; any other string comes back unchanged. Both searches ignore case,
        /// and only the first token is replaced.
        /// </summary>
        internal static string ResolveConnectStringPath(string connectString, string projectPath)
        {
            if (connectString.IndexOf("AttachDbFilename", StringComparison.InvariantCultureIgnoreCase) >= 0 && connectString.IndexOf("|DataDirectory|", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                var sIndex = connectString.IndexOf("|DataDirectory|", StringComparison.InvariantCultureIgnoreCase);
                // The data directory is the App_Data folder beside the project file, so
                // projectPath must be a file path and not a folder.
                var dataDirectory = Path.Combine(Path.GetDirectoryName(projectPath), "App_Data");
                // The 15 skipped characters are the length of "|DataDirectory|". For example,
                // "AttachDbFilename=|DataDirectory|\db.mdf" with project "C:\Proj\Web.csproj"
                // becomes "AttachDbFilename=C:\Proj\App_Data\db.mdf".
                connectString = connectString.Substring(0, sIndex) + dataDirectory + connectString.Substring(sIndex + 15);
            }
            return connectString;            
        }

        /// <summary>
        /// Returns true once a connection succeeds on a supported server. On return, connectString
        /// holds the resolved string, persistableConnectString holds the same string with
        /// |DataDirectory| still in place, and persistConnectString says whether the user chose to
        /// keep a password typed into the dialog. A false result comes from an unsupported version
        /// or from Cancel in the dialog.
        /// </summary>
        public static bool ValidateConnectString(ref string connectString, out string persistableConnectString, out bool persistConnectString, out DBServerVersion dbServerVersion, string projectPath, DTE2 dte)
        {
            persistConnectString = false;
            dbServerVersion = DBServerVersion.Unknown;

            bool valid = false;
            while (!valid)
            {
                try
                {
                    // Each attempt resolves the path afresh, so connectString itself keeps the
                    // |DataDirectory| form across retries.
                    using (var dc = new DBSchemaDataContext(ResolveConnectStringPath(connectString, projectPath)))
                    {
                        var version = dc.ExecuteQuery<DBVersionEdition>("select serverproperty('ProductVersion') as Version, serverproperty('EditionID') as EditionID").FirstOrDefault();
                        // Keeps only the major version: "10.50.1600.1" becomes "10". That number
                        // is then cast straight to DBServerVersion, so the check below depends on
                        // the enum values matching major version numbers.
                        if (version.Version.Contains("."))
                            version.Version = version.Version.Substring(0, version.Version.IndexOf("."));

                        // A server reporting this EditionID is treated as SQLAzure, and its
                        // version number is not parsed.
                        if (version.EditionID == 1674378470)
                            dbServerVersion = DBServerVersion.SQLAzure;
                        else
                            dbServerVersion = (DBServerVersion)int.Parse(version.Version);

                        // Any value outside this list, including an undefined number produced by
                        // the cast, throws NotSupportedException. The catch below ends the loop on
                        // it instead of prompting again.
                        if (dbServerVersion != DBServerVersion.SQL2000 &&
                            dbServerVersion != DBServerVersion.SQL2005 &&
                            dbServerVersion != DBServerVersion.SQL2008 &&
                            dbServerVersion != DBServerVersion.SQL2012 &&
                            dbServerVersion != DBServerVersion.SQL2014 &&
                            dbServerVersion != DBServerVersion.SQLAzure)
                            throw new NotSupportedException();

                        valid = true;
                    }
                }
                catch (NotSupportedException)
                {
                    // An unsupported server is final: the message is shown once and the method
                    // returns false without asking for credentials.
                    valid = false;
                    MessageBox.Show("This version of Garbelio DBML Tools only support SQL Server 2000, 2005 and 2008." + Environment.NewLine + Environment.NewLine 
                            + "Please visit http://www.garbelio.com/dbmltools/ for information on support for other database versions.", AddinSettings.Settings.AppName);
                    break;
                }
                catch
                {
                    // Any other failure is taken as a connection problem and opens PasswordDialog
                    // with the current string. This covers a failed login or connection, and also
                    // a failed int.Parse or a null query result.
                    var prompt = new PasswordDialog();
                    prompt.DTE = dte;
                    prompt.ConnectString = connectString;

                    // The application wait cursor is switched off while the modal dialog is open
                    // and then put back to its earlier value.
                    var useWaitCursor = System.Windows.Forms.Application.UseWaitCursor;
                    System.Windows.Forms.Application.UseWaitCursor = false;
                    var dialogResult = prompt.ShowDialog();
                    System.Windows.Forms.Application.UseWaitCursor = useWaitCursor;

                    // Cancel is the only way out of the loop apart from success or an unsupported
                    // version. Without it a server that can never be reached would prompt forever.
                    if (dialogResult == DialogResult.Cancel)
                    {
                        valid = false;
                        break;
                    }
                    // The edited string is used on the next pass. persistConnectString reflects
                    // only the last dialog the user confirmed.
                    connectString = prompt.ConnectString;
                    persistConnectString = prompt.PersistPassword;
                }
            }
            // The persistable copy is taken before resolution, so a saved string stays independent
            // of where the project lives.
            persistableConnectString = connectString;
            connectString = ResolveConnectStringPath(connectString, projectPath);

            return valid;
        }
        

        /// <summary>
        /// Result row for GetDBName. The [Column] attributes map the query aliases DBName and
        /// ServerName onto these properties.
        /// </summary>
        class DBServerInfo
        {
            [Column]
            public string DBName { get; set; }
            [Column]
            public string ServerName { get; set; }
        }

        /// <summary>
        /// Maps a SQL type name, in any case, to a CLR type name string. maxLength matters only for
        /// char and nchar, and any name not listed, such as a user-defined type, falls back to
        /// "System.String".
        /// </summary>
        internal static string CLRTypeFromDBType(string typeName, int maxLength)
        {
            switch (typeName.ToLower())
            {
                case "image":
                    return "System.Data.Linq.Binary";
                case "text":
                    return "System.String";
                case "uniqueidentifier":
                    return "System.Guid";
                case "tinyint":
                    return "System.Byte";
                case "smallint":
                    return "System.Int16";
                case "int":
                    return "System.Int32";
                case "smalldatetime":
                    return "System.DateTime";
                case "real":
                    return "System.Single";
                case "money":
                    return "System.Decimal";
                case "datetime":
                case "datetime2":
                case "date":
                    return "System.DateTime";
                case "time":
                    return "System.TimeSpan";
                case "float":
                    return "System.Double";
                case "sql_variant":
                    return "System.Object";
                case "ntext":
                    return "System.String";
                case "bit":
                    return "System.Boolean";
                case "decimal":
                    return "System.Decimal";
                case "numeric":
                    return "System.Decimal";
                case "smallmoney":
                    return "System.Decimal";
                case "bigint":
                    return "System.Int64";
                case "varbinary":
                    return "System.Data.Linq.Binary";
                case "binary":
                    return "System.Data.Linq.Binary";
                case "timestamp":
                    return "System.Data.Linq.Binary";
                case "nvarchar":
                case "varchar":
                    return "System.String";
                case "char":
                    // Only a length of exactly 1 gives System.Char: char(1) becomes System.Char,
                    // while char(10) becomes System.String.
                    if (maxLength == 1)
                        return "System.Char";
                    else
                        return "System.String";
                case "nchar":
                    if (maxLength == 1)
                        return "System.Char";
                    else
                        return "System.String";
                case "xml":
                    return "System.Xml.Linq.XElement";
                case "sysname":
                    return "System.String";
                case "datetimeoffset":
                    return "System.DateTimeOffset";
                case "hierarchyid":
                    return "System.String";

                // Spatial types are carried as raw binary rather than as a spatial CLR type.
                case "geometry":
                case "geography":
                    return "System.Data.Linq.Binary";


                default:
                    return "System.String";
            }
        }


        /// <summary>
        /// Maps a CLR type name, in any case, to a SQL column type for generated DDL. For example,
        /// ("System.Int32", false) gives "int not null", and ("System.Int32", true) gives "int".
        /// </summary>
        internal static string DBTypeFromCLRType(string clrType, bool nullable)
        {
            string notNull = (nullable ? "" : " not null");
            string sqlType = null;

            switch (clrType.ToLower())
            {
                case "system.string":
                    // Strings always get a fixed nvarchar(255), whatever their length in the
                    // model.
                    sqlType = "nvarchar(255)";
                    break;
                case "system.int64":
                    sqlType = "bigint";
                    break;
                case "system.int32":
                    sqlType = "int";
                    break;
                case "system.int16":
                    sqlType = "smallint";
                    break;
                case "system.data.linq.binary":
                    sqlType = "varbinary(max)";
                    break;
                case "system.boolean":
                    sqlType = "bit";
                    break;
                case "system.datetime":
                    sqlType = "datetime";
                    break;
                case "system.decimal":
                    sqlType = "decimal";
                    break;
                case "system.double":
                    sqlType = "float";
                    break;
                case "system.guid":
                    sqlType = "uniqueidentifier";
                    break;
                case "system.single":
                    sqlType = "real";
                    break;
                case "system.byte":
                    sqlType = "tinyint";
                    break;
                case "system.datetimeoffset":
                    sqlType = "datetime";
                    break;
                case "system.sbyte":
                    sqlType = "smallint";
                    break;
                case "system.timespan":
                    sqlType = "time";
                    break;
                case "system.xml.linq.xelement":
                    sqlType = "xml";
                    break;
                default:
                    // Any CLR type not listed becomes plain "binary".
                    sqlType = "binary";
                    break;
            }

            return sqlType + notNull;
        }


        /// <summary>
        /// Opens and disposes its own context for a single query. The overload taking a context
        /// leaves disposal to the caller.
        /// </summary>
        internal static string GetDBName(string connectString, out string dbServerName)
        {
            using (var dc = new DBSchemaDataContext(connectString))
            {
                return GetDBName(dc, out dbServerName);
            }
        }

        /// <summary>
        /// For callers that need only the database name; the server name is read and discarded.
        /// </summary>
        internal static string GetDBName(DBSchemaDataContext dc)
        {
            string sName = null;
            return GetDBName(dc, out sName);
        }

        internal static string GetDBName(DBSchemaDataContext dc, out string dbServerName)
        {
            // Reads the current database name and the server name in one round trip and takes the
            // first row.
            var inf = dc.ExecuteQuery(typeof(DBServerInfo), "select db_name() as DBName, CONVERT(sysname, SERVERPROPERTY(N'servername')) as ServerName").Cast<DBServerInfo>().FirstOrDefault();
            dbServerName = inf.ServerName;
            return inf.DBName;
        }

        /// <summary>
        /// Opens and disposes its own context; the result is the same as the overload taking a
        /// context.
        /// </summary>
        internal static string GetDBCollation(string connectString)
        {
            using (var dc = new DBSchemaDataContext(connectString))
            {
                return GetDBCollation(dc);
            }
        }

        internal static string GetDBCollation(DBSchemaDataContext dc)
        {
            try
            {
                // Uses the current database's collation, or the master database's collation when
                // the first is null.
                return dc.ExecuteQuery(typeof(string), "select coalesce(db.collation_name, m.collation_name) as default_collation from sys.databases as db, sys.databases as m where db.name = DB_NAME() and m.name = 'master'").Cast<string>().FirstOrDefault();
            }
            catch
            {
                // Any failure, such as a server without the sys.databases view, gives null instead
                // of an exception.
                return null;
            }
        }

        /// <summary>
        /// Compares two default constraints after TrimConstraint, ignoring case, so "((0))" equals
        /// "0" and "(N'abc')" equals "'ABC'".
        /// </summary>
        internal static bool ConstraintEquals(string constraint1, string constraint2)
        {
            // Only the first argument is tested for empty: ("", null) counts as equal, but (null,
            // "") does not, because it reaches the null check below.
            if (string.IsNullOrEmpty(constraint1) && constraint2 == null)
                return true;

            // After this check both values are non-null, so the Trim and Equals calls below cannot
            // meet null.
            if (constraint1 == null || constraint2 == null)
                if (constraint1 != constraint2)
                    return false;

            constraint1 = TrimConstraint(constraint1);
            constraint2 = TrimConstraint(constraint2);

            return (constraint1.Equals(constraint2, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Null or empty input is returned as it is. Otherwise every layer of outer parentheses is
        /// removed, then one layer of N'...' or '...' quotes. For example, "(( N'abc' ))" becomes
        /// "N'abc'" and then "abc".
        /// </summary>
        internal static string TrimConstraint(string constraint)
        {
            if (!string.IsNullOrEmpty(constraint))
            {
                // Whitespace is trimmed before every test, so padding between parenthesis layers
                // does not stop the stripping.
                while (constraint.Trim().StartsWith("(") && constraint.Trim().EndsWith(")"))
                {
                    constraint = constraint.Trim();
                    constraint = constraint.Substring(1, constraint.Length - 2);
                }
                constraint = constraint.Trim();
                
                // The length checks keep an opening quote from also counting as the closing one.
                // "''" becomes an empty string, while a lone "'" is left as it is.
                if (constraint.Length > 2 && constraint.StartsWith("N'") && constraint.EndsWith("'"))
                    constraint = constraint.Substring(2, constraint.Length - 3);
                else if (constraint.Length > 1 && constraint.StartsWith("'") && constraint.EndsWith("'"))
                    constraint = constraint.Substring(1, constraint.Length - 2);
            }
            return constraint;
        }

        /// <summary>
        /// True when the text, after an optional "0x" prefix in any case, has an even length and
        /// every two-character pair parses as a hex byte. "0x1A2b" is true, "0x1G" and "abc" are
        /// false, and "0x" or "" are true because no pair fails.
        /// </summary>
        public static bool IsHexString(string hex)
        {
            bool rVal = false;
            if (hex.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase))
                hex = hex.Substring(2);

            if (hex.Length % 2 == 0)
            {
                var pp = Enumerable.Range(0, hex.Length).Where(x => 0 == x % 2).Select(x => hex.Substring(x, 2));
                byte dummy = 0;
                rVal = !pp.Any(p => !byte.TryParse(p, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out dummy));
            }

            return rVal;
        }

        /// <summary>
        /// Returns the trimmed, and for some types normalized, constraint when it is a valid
        /// constant for dbType, and null otherwise. A null constraint, the time type, and any type
        /// not listed in the switch always give null.
        /// </summary>
        internal static string ConstantConstraint(string constraint, string dbType)
        {
            bool valid = false;

            if (constraint != null)
            {
                constraint = TrimConstraint(constraint);

                switch (dbType.ToLower())
                {
                    case "bigint":
                        {
                            long l = 0;
                            // A trailing dot is removed before parsing, so "5." is accepted and
                            // returned as "5". The same is done for the other integer types and
                            // the decimal family.
                            constraint = constraint.TrimEnd('.');
                            valid = long.TryParse(constraint, out l);                            
                        }
                        break;
                    // Binary, image and varbinary constants must pass IsHexString; the optional 0x
                    // prefix stays in the returned text.
                    case "binary":
                    case "binary(max)":
                        valid = DBTools.IsHexString(constraint);                        
                        break;
                    case "bit":
                        {
                            bool b = false;
                            constraint = constraint.TrimEnd('.');
                            // "true" and "false" are accepted in any case. Any integer is also
                            // accepted and normalized: "0" becomes "false", while "1" or "-3"
                            // become "true".
                            valid = bool.TryParse(constraint, out b);
                            if (!valid)
                            {
                                int i;
                                if (int.TryParse(constraint, out i))
                                {
                                    valid = true;
                                    constraint = (i != 0).ToString().ToLowerInvariant();
                                }
                            }
                        }
                        break;
                    case "char":
                    // Character types accept any text, because quotes have already been stripped.
                    case "char(max)":
                        valid = true;
                        break;
                    case "date":
                    case "datetime":
                    case "datetime2":
                    case "smalldatetime":
                        {
                            DateTime d = DateTime.MinValue;
                            // Parses with invariant formats, treating times without a zone as
                            // local, and writes the value back as "yyyy-MM-dd HH:mm:ss.fffZ" with
                            // a literal Z. On failure the text is overwritten with the MinValue
                            // form, but null is still returned because valid is false.
                            valid = DateTime.TryParse(constraint, System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat, System.Globalization.DateTimeStyles.AssumeLocal, out d);

                            constraint = d.ToString("yyyy-MM-dd HH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat);
                        }
                        break;
                    case "time":
                        valid = false;
                        break;
                    case "datetimeoffset":
                        {
                            DateTimeOffset d = DateTimeOffset.MinValue;
                            // Same normalization as the datetime types; the offset is dropped from
                            // the output format.
                            valid = DateTimeOffset.TryParse(constraint, System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat, System.Globalization.DateTimeStyles.AssumeLocal, out d);
                            constraint = d.ToString("yyyy-MM-dd HH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat);
                        }
                        break;
                    case "money":
                    case "smallmoney":
                    case "decimal":
                    case "numeric":
                        {
                            decimal d = 0M;
                            constraint = constraint.TrimEnd('.');
                            // The decimal, double and float parses pass no culture, so they follow
                            // the current culture's decimal separator.
                            valid = decimal.TryParse(constraint, out d);
                        }
                        break;
                    case "float":
                        {
                            double d = 0d;
                            valid = double.TryParse(constraint, out d);
                        }
                        break;
                    case "image":
                        valid = DBTools.IsHexString(constraint);
                        break;
                    case "int":
                        {
                            int i = 0;
                            constraint = constraint.TrimEnd('.');
                            valid = int.TryParse(constraint, out i);
                        }
                        break;
                    case "nchar":
                    case "nchar(max)":
                    case "nvarchar":
                    case "nvarchar(max)":
                    case "ntext":
                        valid = true;
                        break;
                    case "uniqueidentifier":
                        // A length of 32 to 38 covers the usual Guid forms, from bare digits up to
                        // braces with hyphens. Anything the Guid constructor rejects leaves valid
                        // false.
                        if (constraint.Length >= 32 && constraint.Length <= 38)
                        {
                            try
                            {
                                var g = new System.Guid(constraint);
                                valid = true;
                            }
                            catch
                            {

                            }
                        }
                        break;
                    case "real":
                        {
                            float f = 0f;
                            valid = float.TryParse(constraint, out f);
                        }
                        break;
                    case "smallint":
                        {
                            short i = 0;
                            constraint = constraint.TrimEnd('.');
                            valid = Int16.TryParse(constraint, out i);
                        }
                        break;
                    case "text":
                        valid = true;
                        break;
                    case "timestamp":
                    case "rowversion":
                        // Exactly 16 hex characters, meaning 8 bytes, are needed. A value with a
                        // "0x" prefix is 18 characters long and fails this length check.
                        if (constraint.Length == 16)
                            valid = DBTools.IsHexString(constraint);
                        break;
                    case "tinyint":
                        {
                            byte i = 0;
                            constraint = constraint.TrimEnd('.');
                            valid = Byte.TryParse(constraint, out i);
                        }
                        break;
                    case "varbinary":
                    case "varbinary(max)":
                        valid = DBTools.IsHexString(constraint);
                        break;
                    case "varchar":
                    case "varchar(max)":
                        valid = true;
                        break;
                    case "xml":
                        {                        
                            var doc = new System.Xml.XmlDocument();
                            // With no resolver, loading does not fetch external DTDs or entities.
                            // The value only has to be well-formed XML.
                            doc.XmlResolver = null;
                            try
                            {
                                doc.LoadXml(constraint);
                                valid = true;
                            }
                            catch
                            {
                            }
                            finally
                            {
                                doc = null;
                            }
                        }
                        break;
                }
            }
            if (valid)
                return constraint;
            else
                return null;
        }

        /// <summary>
        /// Wraps text as a SQL string literal and doubles any embedded quotes: it's becomes
        /// 'it''s'. Null is returned as null, not as the literal NULL.
        /// </summary>
        internal static string NSQ(string text)
        {
            if (text == null)
                return text;
            else
                return "'" + text.Replace("'", "''") + "'";
        }
    }

    /// <summary>
    /// Result row for ValidateConnectString's version query. The property names match the query
    /// aliases Version and EditionID.
    /// </summary>
    class DBVersionEdition
    {
        public string Version { get; set; }
        public int EditionID { get; set; }
    }

    partial class DBIndex
    {
        public string IndexName { get; set; }
        /// <summary>
        /// For the SQL2000 branch this is indid; otherwise it is the catalog index_id.
        /// </summary>
        public int IndexID { get; set; }
        public bool IsPK { get; set; }
        /// <summary>
        /// Key columns in key order. Each DBColumn has only ColName, SchemaName and TableName
        /// filled.
        /// </summary>
        public List<DBColumn> Columns { get; set; }

        /// <summary>
        /// Opens and disposes its own context; the result is the same as the overload taking a
        /// context.
        /// </summary>
        public static List<DBIndex> GetTableIndexes(string connectString, string qualifiedTableName, DBServerVersion dbServerVersion)
        {
            using (var dc = new DBSchemaDataContext(connectString))
            {
                return GetTableIndexes(dc, qualifiedTableName, dbServerVersion);
            }
        }

        /// <summary>
        /// Reads the indexes of a table, each with its key columns in key order; included columns
        /// and heaps are left out.
        /// </summary>
        public static List<DBIndex> GetTableIndexes(DBSchemaDataContext dc, string qualifiedTableName, DBServerVersion dbServerVersion)
        {
            string schemaName = null, tableName = null;
            // Splits the qualified name into schema and table, which both branches below use as
            // their filters.
            NameTools.UnQualifyTableName(qualifiedTableName, out schemaName, out tableName);

            // These versions have the catalog views; SQL2000 uses the older system tables in the
            // branch below.
            if (dbServerVersion == DBServerVersion.SQL2005 || dbServerVersion == DBServerVersion.SQL2008 || dbServerVersion == DBServerVersion.SQLAzure || dbServerVersion == DBServerVersion.SQL2012 || dbServerVersion == DBServerVersion.SQL2014)
            {
                // The joined rows are materialized first, then ordered and grouped in memory. Name
                // and IsPrimaryKey repeat on every row of an index, so the first row of each group
                // supplies them.
                return (from i in dc.SysIndexes
                        join o in dc.SysObjects on i.ObjectID equals o.ObjectID
                        join s in dc.SysSchemas on o.SchemaID equals s.SchemaID
                        join ic in dc.SysIndexColumns on new { i.ObjectID, i.IndexID } equals new { ic.ObjectID, ic.IndexID }
                        join c in dc.SysColumns on new { ic.ObjectID, ic.ColumnID } equals new { c.ObjectID, c.ColumnID }
                        where o.Name == tableName && s.Name == schemaName && ic.KeyOrdinal > 0
                        select new { i.IndexID, i.Name, i.IsPrimaryKey, ic.KeyOrdinal, ColName = c.Name }
                    ).ToList()
                    .OrderBy(r => r.IndexID).ThenBy(r => r.KeyOrdinal)
                    .GroupBy(r => r.IndexID)
                    .Select(g => new DBIndex
                    {
                        IndexID = g.Key
                      , IndexName = g.First().Name
                      , IsPK = g.First().IsPrimaryKey == true
                      , Columns = g.Select(r => new DBColumn { ColName = r.ColName, SchemaName = schemaName, TableName = tableName }).ToList()
                    }).ToList();
            }
            else if (dbServerVersion == DBServerVersion.SQL2000)
            {
                // indid 1-254 are indexes (0 is the heap, 255 the text pages); status 0x40 marks
                // auto-created statistics and 0x20 hypothetical indexes, which are not indexes.
                return (from i in dc.oldSysIndexes
                        join o in dc.oldSysObjects on i.id equals o.id
                        join u in dc.oldSysUsers on o.uid equals u.uid
                        join k in dc.oldSysIndexKeys on new { i.id, i.indid } equals new { k.id, k.indid }
                        join c in dc.oldSysColumns on new { k.id, k.colid } equals new { c.id, c.colid }
                        where o.name == tableName && u.name == schemaName && i.indid > 0 && i.indid < 255 && (i.status & 0x60) == 0
                        select new { i.indid, i.name, i.status, k.keyno, ColName = c.name }
                    ).ToList()
                    .OrderBy(r => r.indid).ThenBy(r => r.keyno)
                    .GroupBy(r => r.indid)
                    .Select(g => new DBIndex
                    {
                        IndexID = g.Key
                      , IndexName = g.First().name
                      , IsPK = (g.First().status & 0x800) != 0
                      , Columns = g.Select(r => new DBColumn { ColName = r.ColName, SchemaName = schemaName, TableName = tableName }).ToList()
                    }).ToList();
            }
            else
            {
                // Unknown and any version not handled above end here.
                throw new NotImplementedException("Unsupported database version.");
            }
        }
    }
}
