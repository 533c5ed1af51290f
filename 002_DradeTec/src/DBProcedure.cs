/*
 * Reads stored procedures and functions from a SQL Server catalog, then writes or checks their
 * Function entries in a LINQ to SQL DBML document. GetProcedures builds one DBProcedure per
 * catalog object, with its parameters sorted by ID. It uses the SQL Server 2005-and-later catalog
 * views or the SQL Server 2000 system tables. AddToDBML turns an instance into a Function element
 * with Parameter children and either a Return type or an ElementType of result columns; UpdateDBML
 * removes an existing element and then calls AddToDBML. HasChanged compares an existing element
 * with the database and builds old and new signature strings for display. Result columns come from
 * calling the object with FMTONLY on and null arguments, and are cached per instance in
 * _returnTypeColumns, so AddToDBML and HasChanged share one query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Web.Services;
using System.Xml;
using System.Runtime.CompilerServices;

using EnvDTE;
using EnvDTE80;

using BrinoTia;
using System.Data;

namespace DradeTec
{
    internal partial class DBProcedure
    {
        #region Properties

        /// <summary>
        /// Catalog object ID; GetProcedures uses it to match parameters to their procedure.
        /// </summary>
        public int ObjectID { get; set; }

        public string SchemaName { get; set; }

        public string ProcedureName { get; set; }

        /// <summary>
        /// Joins SchemaName and ProcedureName with NameTools.QualifyTableName; assigning a
        /// qualified name splits it back into the two parts with NameTools.UnQualifyTableName.
        /// </summary>
        public string QualifiedName
        {
            get
            {
                return NameTools.QualifyTableName(SchemaName, ProcedureName);
            }
            set
            {
                string schemaName = null;
                string tableName = null;
                NameTools.UnQualifyTableName(value, out schemaName, out tableName);
                SchemaName = schemaName;
                ProcedureName = tableName;
            }
        }

        /// <summary>
        /// Qualified name plus a label for the type code, e.g. ObjectType "IF" appends " (Inline
        /// Table-valued function)". Codes outside the seven listed append nothing, and values given
        /// to the setter are discarded.
        /// </summary>
        public string DisplayName
        {
            get
            {
                string typeName = null;
                switch (ObjectType)
                {
                    case "P":
                        typeName = " (Stored Proc)";
                        break;
                    case "PC":
                        typeName = " (CLR Stored Proc)";
                        break;
                    case "FN":
                        typeName = " (Scalar Func)";
                        break;
                    case "FS":
                        typeName = " (CLR Scalar Func)";
                        break;
                    case "FT":
                        typeName = " (CLR Table-valued function)";
                        break;
                    case "IF":
                        typeName = " (Inline Table-valued function)";
                        break;
                    case "TF":
                        typeName = " (Table Valued Function)";
                        break;
                    default:
                        typeName = string.Empty;
                        break;
                }
                return QualifiedName + typeName;
            }
            private set
            {
            }
        }

        /// <summary>
        /// Catalog type code, trimmed by GetProcedures so that a padded code still matches the one-
        /// and two-letter cases in DisplayName, IsComposable and GetCommandText.
        /// </summary>
        public string ObjectType { get; set; }


        /// <summary>
        /// Filled only by the SQL Server 2005-and-later query, whose filter keeps it false; the SQL
        /// Server 2000 branch leaves it at its default of false.
        /// </summary>
        public bool IsMSShipped { get; set; }

        /// <summary>
        /// Result-set columns cached by GetProcedureReturnType; null until its first call, so the
        /// database is queried at most once per instance.
        /// </summary>
        private List<DBColumn> _returnTypeColumns;

        /// <summary>
        /// True for the five function codes, false for procedures and any other code; AddToDBML
        /// writes it and HasChanged compares it against the model's IsComposable attribute.
        /// </summary>
        public bool IsComposable
        {
            get
            {
                switch (ObjectType)
                {
                    case "FN": return true;
                    case "FS": return true;
                    case "FT": return true;
                    case "IF": return true;
                    case "TF": return true;

                }
                return false;
            }
            private set
            {
            }
        }

        /// <summary>
        /// Ordered by ParameterID by GetProcedures; AddToDBML, HasChanged and GetCommandText use it
        /// directly, so it must be set before they run.
        /// </summary>
        public List<DBProcedureParameter> Parameters { get; set; }

        /// <summary>
        /// The store type of a function's return value, e.g. "int"; null when there is none, as
        /// for procedures and table-valued functions.
        /// </summary>
        public string ReturnType
        {
            get
            {
                // Unlike the DBML methods, this tolerates a null Parameters list.
                DBProcedureParameter returnValue = Parameters == null ? null : Parameters.FirstOrDefault(p => p.IsReturnValue);
                return returnValue == null ? null : returnValue.TypeName;
            }
        }

        #endregion // Properties

        #region DMBL methods

        /// <summary>
        /// Opens a schema data context for the connection string, builds the list through the
        /// overload below and disposes the context; exceptions are rethrown.
        /// </summary>
        internal static List<DBProcedure> GetProcedures(string connectString, DBServerVersion dbServerVersion)
        {
            try
            {
                using (DBSchemaDataContext dc = new DBSchemaDataContext(connectString))
                {
                    // The overload materializes every query with ToList, so nothing is read from
                    // the context after the using block disposes it.
                    return GetProcedures(dc, dbServerVersion);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads the user's stored procedures and functions, each with its parameters in order;
        /// a function's return value is the parameter with ID 0. Objects shipped with the server
        /// are left out.
        /// </summary>
        internal static List<DBProcedure> GetProcedures(DBSchemaDataContext dc, DBServerVersion dbServerVersion)
        {
            // The seven type codes fetched in both branches; they match the cases in DisplayName
            // and GetCommandText.
            string[] procedureTypes = new string[] { "P", "PC", "FN", "FS", "FT", "IF", "TF" };
            // SQL Server 2005, 2008, 2012, 2014 and Azure share one query on the catalog views;
            // SQL Server 2000 has its own branch, and any other version throws.
            if (dbServerVersion == DBServerVersion.SQL2005 || dbServerVersion == DBServerVersion.SQL2008 || dbServerVersion == DBServerVersion.SQLAzure || dbServerVersion == DBServerVersion.SQL2012 || dbServerVersion == DBServerVersion.SQL2014)
            {
                // Left deferred: it is both the join source for the parameter query and the list
                // enumerated for the result.
                var procedures = from o in dc.SysObjects
                                 join s in dc.SysSchemas on o.SchemaID equals s.SchemaID
                                 where procedureTypes.Contains(o.Type) && o.IsMsShipped == false
                                 select new { o.ObjectID, SchemaName = s.Name, o.Name, o.Type, o.IsMsShipped };
                // All parameters of the selected objects come back in one round trip, joined to
                // the type table for their type name. After ToList the rows are copied into
                // DBProcedureParameter objects in memory, with ProcedureName built as schema, dot,
                // name.
                var parameters = (from p in dc.SysParameters
                                  join o in procedures on p.ObjectID equals o.ObjectID
                                  join t in dc.SysTypes on p.UserTypeID equals t.UserTypeID
                                  select new { p.ObjectID, p.ParameterID, p.Name, p.IsOutput, TypeName = t.Name, p.MaxLength, p.Precision, p.Scale, o.SchemaName, ProcedureName = o.Name }
                                 ).ToList().Select(p => new DBProcedureParameter
                                  {
                                      ObjectID = p.ObjectID
                                    , ParameterID = p.ParameterID
                                    , ParamName = p.Name
                                    , IsOutParameter = p.IsOutput
                                    , TypeName = p.TypeName
                                    , MaxLength = p.MaxLength
                                    , Precision = p.Precision
                                    , Scale = p.Scale
                                    , ProcedureName = p.SchemaName + "." + p.ProcedureName
                                  }).ToList();
                // Each procedure takes its parameters by ObjectID, sorted by ParameterID, so a
                // return value at ID 0 comes first and the rest keep declaration order.
                return procedures.ToList().Select(o => new DBProcedure
                {
                    ObjectID = o.ObjectID
                  , SchemaName = o.SchemaName
                  , ProcedureName = o.Name
                  , ObjectType = o.Type.Trim()
                  , IsMSShipped = o.IsMsShipped
                  , Parameters = parameters.Where(p => p.ObjectID == o.ObjectID).OrderBy(p => p.ParameterID).ToList()
                }).ToList();
            }
            else if (dbServerVersion == DBServerVersion.SQL2000)
            {
                // SQL Server 2000 keeps parameters in syscolumns (a scalar function's return value
                // with colid 0); a negative status marks objects shipped with the server.
                var procedures = from o in dc.oldSysObjects
                                 join u in dc.oldSysUsers on o.uid equals u.uid
                                 where procedureTypes.Contains(o.xtype) && o.status >= 0
                                 select new { o.id, SchemaName = u.name, o.name, o.xtype };
                // Fills the same DBProcedureParameter fields as the newer branch; isoutparam is
                // numeric here, so only 1 counts as an output parameter.
                var parameters = (from p in dc.oldSysColumns
                                  join o in procedures on p.id equals o.id
                                  join t in dc.oldSysTypes on p.xusertype equals t.xusertype
                                  where p.colid == 0 || p.name.StartsWith("@")
                                  select new { p.id, p.colid, p.name, p.isoutparam, TypeName = t.name, p.length, p.xprec, p.xscale, o.SchemaName, ProcedureName = o.name }
                                 ).ToList().Select(p => new DBProcedureParameter
                                  {
                                      ObjectID = p.id
                                    , ParameterID = p.colid
                                    , ParamName = p.name
                                    , IsOutParameter = p.isoutparam == 1
                                    , TypeName = p.TypeName
                                    , MaxLength = p.length
                                    , Precision = p.xprec
                                    , Scale = p.xscale
                                    , ProcedureName = p.SchemaName + "." + p.ProcedureName
                                  }).ToList();
                // IsMSShipped is not set in this branch and stays false.
                return procedures.ToList().Select(o => new DBProcedure
                {
                    ObjectID = o.id
                  , SchemaName = o.SchemaName
                  , ProcedureName = o.name
                  , ObjectType = o.xtype.Trim()
                  , Parameters = parameters.Where(p => p.ObjectID == o.id).OrderBy(p => p.ParameterID).ToList()
                }).ToList();
            }
            else
            {
                // Reached for any DBServerVersion value not named in the two branches above.
                throw new NotImplementedException("Unsupported database version.");
            }
        }

        /// <summary>
        /// Appends a Function element for this object to the DBML root and hands its method name
        /// back through memberName. Non-return parameters become Parameter children, and a return
        /// value becomes a Return element with its CLR type. Otherwise the result columns from
        /// GetProcedureReturnType become an ElementType named memberName + "Result", and an int
        /// Return is written when no columns are found. Only that last path contacts the database.
        /// </summary>
        internal void AddToDBML(XmlDocument dbmlDoc, XmlNamespaceManager nsm, NamePreferences namePrefs, bool schemaLessMode, string connectString, out string memberName, EnvDTE.OutputWindowPane output)
        {
            memberName = NameTools.MemberName(this.ProcedureName, namePrefs.ProcedurePrefs, null, NameContextEnum.FunctionName);

            int i = 1;
            // Suffixes accumulate rather than replace: if "GetOrders" is taken the loop tries
            // "GetOrders1", and if that is taken too, "GetOrders12", then "GetOrders123".
            while (dbmlDoc.DocumentElement.SelectSingleNode("dbml:Function[@Method='" + memberName + "']", nsm) != null)
            { 
                //in case of duplicatedmethod names, append a number to the end and try again
                memberName = memberName + i.ToString();
                i++;
            }

            string dbmlNamespace = nsm.LookupNamespace("dbml");
            XmlElement xe_Function = dbmlDoc.CreateElement("Function", dbmlNamespace);
            // In schema-less mode Name holds only the escaped procedure name, without the schema.
            xe_Function.SetAttribute("Name", (schemaLessMode == false) ? this.QualifiedName : NameTools.EscapeName(this.ProcedureName));
            xe_Function.SetAttribute("Method", memberName);
            // The attribute is omitted when the function is not composable; HasChanged treats a
            // missing attribute as false.
            if (IsComposable) xe_Function.SetAttribute("IsComposable", "true");

            dbmlDoc.DocumentElement.AppendChild(xe_Function);
            // The return value (ParameterID 0) is written as a Return element below, never as a
            // Parameter.
            foreach (DBProcedureParameter param in this.Parameters.Where(p => !p.IsReturnValue))
            {
                XmlElement xe_Parameter = dbmlDoc.CreateElement("Parameter", dbmlNamespace);
                xe_Parameter.SetAttribute("Name", param.EscapedParamName);
                xe_Parameter.SetAttribute("Type", param.CLRType);
                xe_Parameter.SetAttribute("DbType", param.DBType);

                // Parameter names must be valid C# identifiers, which cannot start with a digit.
                char c1 = param.EscapedParamName[0]; //peek at first character
                // e.g. "@1st" is written with Name "1st" and Parameter "_1st".
                if (c1 >= '0' && c1 <= '9') xe_Parameter.SetAttribute("Parameter", "_" + param.EscapedParamName);

                // A SQL Server OUTPUT parameter also passes a value in, so it is mapped to InOut;
                // HasChanged reads Direction back the same way.
                if (param.IsOutParameter) xe_Parameter.SetAttribute("Direction", "InOut");
                xe_Function.AppendChild(xe_Parameter);
            }

            // Scalar functions carry a return value row; procedures and table-valued functions do
            // not, so their shape is read from the database.
            DBProcedureParameter returnValue = this.Parameters.Where(p => p.IsReturnValue).FirstOrDefault();
            if (returnValue != null)
            {
                XmlElement xe_Return = dbmlDoc.CreateElement("Return", dbmlNamespace);
                xe_Return.SetAttribute("Type", returnValue.CLRType);
                xe_Function.AppendChild(xe_Return);
            }
            else
            {
                // Runs the object with FMTONLY on. If that call fails the list is empty and the
                // int Return below is written, while a connection failure throws.
                List<DBColumn> returnType = GetProcedureReturnType(connectString);
                if (returnType.Count > 0)
                {
                    XmlElement xe_ElementType = dbmlDoc.CreateElement("ElementType", dbmlNamespace);
                    // e.g. method GetOrders gets the element type GetOrdersResult.
                    xe_ElementType.SetAttribute("Name", memberName + "Result");
                    xe_Function.AppendChild(xe_ElementType);
                    foreach (DBColumn column in returnType)
                    {
                        //ensure the column name is unique.
                        string columnName = column.ColName;
                        int x = 1;
                        bool columnNameNonUnique = false;
                        // Each try rebuilds from ColName, so three columns named "ID" become "ID",
                        // "ID1" and "ID2".
                        while (xe_ElementType.SelectSingleNode("dbml:Column[@Name='" + columnName + "']", nsm) != null)
                        {
                            //append the suffix to try to make the name unique
                            columnName = column.ColName + x.ToString();
                            x++;
                            columnNameNonUnique = true;
                        }

                        if (columnNameNonUnique)
                        {
                            //write a warning about the problem, as linq2sql will not accept non-unique column names
                            string message = " * Warning: There are multiple columns named " + column.ColName + " in the resultset returned from the stored procedure or function " + this.ProcedureName + ". " +
                                "Linq-to-SQL requires unique column names in stored procedure results. Please update the stored procedure/function.\r\n";
                            // output must be non-null whenever a result set repeats a column name.
                            output.OutputString(message);
                        }

                        //ensure the member name is unique.
                        x = 1;
                        // Distinct column names can still yield the same member name under the
                        // naming preferences, so Member gets its own check, suffixing the derived
                        // name with 1, 2 and so on. It is derived from ColName, not from the
                        // suffixed columnName.
                        string memberName2 = NameTools.MemberName(column.ColName, namePrefs.PropertyPrefs, NameContextEnum.ColumnName);
                        while (xe_ElementType.SelectSingleNode("dbml:Column[@Member='" + memberName2 + "']", nsm) != null)
                        {
                            //member names are case-sensitive, and the following column name is unique, so suffix something not all numbers
                            memberName2 = NameTools.MemberName(column.ColName, namePrefs.PropertyPrefs, NameContextEnum.ColumnName) + x.ToString();
                            x++;
                        }

                        XmlElement xe_Column = dbmlDoc.CreateElement("Column", dbmlNamespace);
                        xe_Column.SetAttribute("Name", columnName);
                        xe_Column.SetAttribute("Member", memberName2);
                        xe_Column.SetAttribute("Type", column.CLRType);
                        xe_Column.SetAttribute("DbType", column.DBType);
                        // Written for every column, since HasChanged compares it.
                        xe_Column.SetAttribute("CanBeNull", (column.IsNullable) ? "true" : "false");
                        xe_ElementType.AppendChild(xe_Column);
                    }
                }
                else
                {
                    XmlElement xe_Return = dbmlDoc.CreateElement("Return", dbmlNamespace);
                    // int is also what HasChanged accepts as unchanged when the database shows no
                    // result set.
                    xe_Return.SetAttribute("Type", "int");
                    xe_Function.AppendChild(xe_Return);
                }

            }


        }

        /// <summary>
        /// Used by AddToDBML, which has no use for the error text; an empty list then stands for no
        /// readable result set.
        /// </summary>
        private List<DBColumn> GetProcedureReturnType(string connectString)
        {
            string errorMessage = null;
            return GetProcedureReturnType(connectString, out errorMessage);
        }

        /// <summary>
        /// Returns the cached columns, querying only on the first call. The cache is set to an
        /// empty list before the query, so after any failure later calls return that empty list
        /// without querying again and with errorMessage left null. A failed call of the object is
        /// reported through errorMessage, while a failure to connect or to switch FMTONLY is
        /// rethrown wrapped with the procedure name.
        /// </summary>
        private List<DBColumn> GetProcedureReturnType(string connectString, out string errorMessage)
        {
            errorMessage = null;
            if (this._returnTypeColumns == null)
            {
                this._returnTypeColumns = new List<DBColumn>();

                try
                {
                    using (SqlConnection connection = new SqlConnection(connectString))
                    {
                        connection.Open();
                        // With FMTONLY on, the server returns result metadata without processing
                        // rows, so the call below needs no real arguments and all nulls suffice.
                        using (SqlCommand setFmtOnly = new SqlCommand("set fmtonly on;", connection))
                        {
                            setFmtOnly.ExecuteNonQuery();
                        }
                        try
                        {
                            // A null array makes GetCommandText pass SQL null for every parameter.
                            using (SqlCommand command = new SqlCommand(GetCommandText(null), connection))
                            {
                                using (SqlDataReader reader = command.ExecuteReader())
                                {
                                    // One row per result column; null when the statement returns
                                    // no result set, which leaves the list empty.
                                    System.Data.DataTable schemaTable = reader.GetSchemaTable();
                                    if (schemaTable != null)
                                    {
                                        int colCount = 0;
                                        foreach (DataRow row in schemaTable.Rows)
                                        {
                                            // Schema-table fields are read by position and cast to
                                            // fixed types; a cast that does not match throws
                                            // inside the inner try and becomes a warning in
                                            // errorMessage.
                                            string colName = (string)row.ItemArray[0];
                                            short colSize = (short)((int)row.ItemArray[2]);
                                            byte colPrecision = (byte)(short)row.ItemArray[3];
                                            byte colScale = (byte)(short)row.ItemArray[4];
                                            bool colIsNullable = (bool)row.ItemArray[13];
                                            string colType = (string)row.ItemArray[24];
                                            if (colType.Equals("nchar", StringComparison.InvariantCultureIgnoreCase) ||
                                                colType.Equals("nvarchar", StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                // Doubled so MaxLength holds bytes for the two
                                                // Unicode types, e.g. a reported size of 50 is
                                                // stored as 100.
                                                colSize = (short)(colSize * 2);
                                            }

                                            //in the odd case a sproc doesn't name a return column, we will need to assign a name for ourselves.
                                            if (string.IsNullOrEmpty(colName))
                                            {
                                                // colCount counts every column so far, so an unnamed
                                                // third column becomes "Column3".
                                                colName = "Column" + (colCount + 1).ToString();
                                            }

                                            DBColumn column = new DBColumn()
                                            {
                                                ColName = colName,
                                                MaxLength = colSize,
                                                Precision = colPrecision,
                                                Scale = colScale,
                                                IsNullable = colIsNullable,
                                                TypeName = colType
                                            };
                                            this._returnTypeColumns.Add(column);
                                            colCount += 1;
                                        }
                                    }
                                    reader.Close();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Ignore exceptions - can fail if called on procedure that cannot be called (because of parameters). Just means we cannot determine its return type, that's ok.
                            errorMessage = "Warning: executing stored procedure or function " + this.ProcedureName +
                                    " failed: " + ex.GetType().FullName + ": " + ex.Message + "\r\n";
                        }
                        // Runs after a failed call too, since the inner catch does not rethrow.
                        using (SqlCommand unSetFmtOnly = new SqlCommand("set fmtonly off;", connection))
                        {
                            unSetFmtOnly.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // _returnTypeColumns is already an empty list here, so later calls return it
                    // without retrying.
                    throw new Exception("Failed to get return type for stored procedure or function " + this.ProcedureName, ex);
                }
            }

            return this._returnTypeColumns;
        }


        /// <summary>
        /// Builds a call of this object by type code: procedures as exec name args;, scalar
        /// functions as select name (args);, and table-valued functions as select * from name
        /// (args);. Unknown codes use the exec form. A null array gives the SQL literal null once
        /// per entry in Parameters, e.g. a procedure with two parameters yields "exec " +
        /// QualifiedName + " null,null;". Otherwise each argument's ToString() text is joined with
        /// commas.
        /// </summary>
        private string GetCommandText(params object[] parameters)
        {
            string sqlCommand = string.Empty;
            string sqlTerminate = string.Empty;
            switch (ObjectType)
            {
                case "P":
                    sqlCommand = "exec " + this.QualifiedName + " ";
                    sqlTerminate = ";";
                    break;
                case "PC":
                    sqlCommand = "exec " + this.QualifiedName + " ";
                    sqlTerminate = ";";
                    break;
                case "FN":
                    sqlCommand = "select " + this.QualifiedName + " (";
                    sqlTerminate = ");";
                    break;
                case "FS":
                    sqlCommand = "select " + this.QualifiedName + " (";
                    sqlTerminate = ");";
                    break;
                case "FT":
                    sqlCommand = "select * from " + this.QualifiedName + " (";
                    sqlTerminate = ");";
                    break;
                case "IF":
                    sqlCommand = "select * from " + this.QualifiedName + " (";
                    sqlTerminate = ");";
                    break;
                case "TF":
                    sqlCommand = "select * from " + this.QualifiedName + " (";
                    sqlTerminate = ");";
                    break;
                default:
                    sqlCommand = "exec " + this.QualifiedName + " ";
                    sqlTerminate = ";";
                    break;
            }

            string param = string.Empty;
            if (parameters == null)
            {
                //all parameters must be null to build the string
                param = string.Join(",", Enumerable.Range(1, this.Parameters.Count).Select(param1 => "null").ToArray());
            }
            else
            {
                param = string.Join(",", parameters.Select(param1 => param1.ToString()).ToArray());
            }
            return sqlCommand + param + sqlTerminate;
        }


        /// <summary>
        /// Removes modelProcDefinition from its parent before calling AddToDBML. The order matters
        /// because the old element's Method would otherwise still be taken and force a numeric
        /// suffix. The new element is appended at the end of the root, and its method name is
        /// derived again from the preferences.
        /// </summary>
        internal void UpdateDBML(XmlDocument dbmlFile, XmlNamespaceManager nsm, bool schemaLessMode, NamePreferences namePreferences, XmlElement modelProcDefinition, string connectString, EnvDTE.OutputWindowPane output)
        {
            //remove existing definition
            modelProcDefinition.ParentNode.RemoveChild(modelProcDefinition);

            //replace with updated definition
            string memberName = null;
            this.AddToDBML(dbmlFile, nsm, namePreferences, schemaLessMode, connectString, out memberName, output);
        }

        internal bool HasChanged(XmlDocument dbmlFile, XmlNamespaceManager nsm, XmlElement modelProcDefinition, string connectString, out string oldSignature, out string newSignature, out string errorMessage)
        {
            errorMessage = null;
            bool differences = false;

            oldSignature = string.Empty;
            newSignature = string.Empty;


            try
            {
                if (modelProcDefinition == null)
                {
                    // Caught below, so a missing element yields false with errorMessage set.
                    throw new ArgumentException("Missing modelProcDefinition");
                }

                // IsComposable
                bool isComposableDefinedInModel = modelProcDefinition.GetAttribute("IsComposable") == "true";
                // The "composable " prefix is added only when the two sides disagree, and only to
                // the side that is composable.
                if (this.IsComposable != isComposableDefinedInModel)
                {
                    differences = true;
                    if (isComposableDefinedInModel) oldSignature = "composable ";
                    if (this.IsComposable) newSignature = "composable ";
                }

                // procedure signature

                oldSignature = oldSignature + modelProcDefinition.GetAttribute("Name") + "(";
                // The model's Name attribute is shown but never compared, so a schema-less or
                // renamed Name alone does not count as a change.
                newSignature = newSignature + this.QualifiedName + "(";


                XmlNodeList xe_Parameters = modelProcDefinition.SelectNodes("dbml:Parameter", nsm);
                int modelParmCount = xe_Parameters.Count;
                // Every parameter except the return value, input and output alike.
                List<DBProcedureParameter> outputParams = this.Parameters.Where(p => !p.IsReturnValue).ToList<DBProcedureParameter>();
                int dbParmCount = outputParams.Count;

                int index = 0;
                foreach (var param in outputParams)
                {
                    // A database parameter with no model parameter at the same index is a
                    // difference. So is any mismatch in name, CLR type or DbType (ignoring case),
                    // or in direction.
                    if (index < xe_Parameters.Count)
                    {
                        XmlElement xe_Parameter = (XmlElement)xe_Parameters[index];
                        string attrName = xe_Parameter.GetAttribute("Name");
                        string attrType = xe_Parameter.GetAttribute("Type");
                        string attrDbType = xe_Parameter.GetAttribute("DbType");

                        oldSignature = oldSignature + "@" + attrName + " " + attrDbType + ", ";

                        if (!attrName.Equals(param.EscapedParamName, StringComparison.InvariantCultureIgnoreCase)) differences = true;
                        if (!attrType.Equals(param.CLRType, StringComparison.InvariantCultureIgnoreCase)) differences = true;
                        if (!attrDbType.Equals(param.DBType, StringComparison.InvariantCultureIgnoreCase)) differences = true;

                        bool attrDirection = xe_Parameter.GetAttribute("Direction") == "InOut";
                        if (param.IsOutParameter != attrDirection) differences = true;
                    }
                    else
                    {
                        differences = true;
                    }
                    newSignature = newSignature + "@" + param.EscapedParamName + " " + param.DBType + ", ";
                    index++;
                }

                // Extra model parameters are a difference and appear only in oldSignature.
                if (modelParmCount > dbParmCount)
                {
                    differences = true;
                    index = dbParmCount;
                    for (; index < modelParmCount; index++)
                    {
                        XmlElement xe_Parameter = (XmlElement)xe_Parameters[index];
                        string attrName = xe_Parameter.GetAttribute("Name");
                        string attrType = xe_Parameter.GetAttribute("Type");
                        string attrDbType = xe_Parameter.GetAttribute("DbType");
                        oldSignature = oldSignature + "@" + attrName + " " + attrDbType + ", ";
                    }
                }
                // Trims the trailing ", ", e.g. "f(@a int, @b int, " becomes "f(@a int, @b int".
                if (modelParmCount > 0) oldSignature = oldSignature.Substring(0, oldSignature.Length - 2);
                if (dbParmCount > 0) newSignature = newSignature.Substring(0, newSignature.Length - 2);

                oldSignature = oldSignature + ")";
                newSignature = newSignature + ")";


                DBProcedureParameter returnValue = this.Parameters.Where(p => p.IsReturnValue).FirstOrDefault();
                if (returnValue != null)
                {
                    //scalar function or simple return value
                    XmlElement xe_Return = (XmlElement)modelProcDefinition.SelectSingleNode("dbml:Return", nsm);
                    if (xe_Return != null)
                    {
                        string modelReturnType = xe_Return.GetAttribute("Type");
                        // Compared exactly, including case, unlike the parameter checks.
                        if (modelReturnType != returnValue.CLRType) differences = true;
                        oldSignature = oldSignature + "\r\n  , returning " + modelReturnType;
                    }
                    newSignature = newSignature + "\r\n  , returning " + returnValue.CLRType;
                }
                else
                {
                    //probably a table valued function or a stored procedure, in which case, the return type is a set of columns.
                    List<DBColumn> returnType = GetProcedureReturnType(connectString, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        // A failed call ends the comparison as unchanged; the caller gets the
                        // partial signatures and errorMessage.
                        return false;
                    }

                    XmlNodeList modelColumns = modelProcDefinition.SelectNodes("dbml:ElementType/dbml:Column", nsm);

                    XmlElement xe_Return = (XmlElement)modelProcDefinition.SelectSingleNode("dbml:Return", nsm);

                    if (returnType != null && returnType.Count > 0)
                    {
                        oldSignature = oldSignature + "\r\n  , returning ";
                        if (xe_Return != null)
                        {
                            // The model still has a scalar Return while the database now yields
                            // columns.
                            differences = true;
                            oldSignature = oldSignature + xe_Return.GetAttribute("Type");
                        }
                        else
                        {
                            oldSignature = oldSignature + "{";
                        }

                        newSignature = newSignature + "\r\n  , returning {";

                        index = 0;
                        foreach (DBColumn col in returnType)
                        {
                            if (modelColumns.Count > index)
                            {
                                XmlElement xe_Column = (XmlElement)modelColumns[index];
                                string modelColumnName = xe_Column.GetAttribute("Name");
                                string modelColumnType = xe_Column.GetAttribute("Type");
                                string modelColumnDbType = xe_Column.GetAttribute("DbType");

                                // Name and CLR type compare case-sensitively, DbType ignoring
                                // case; nullability is compared through CanBeNull.
                                if (modelColumnName != col.ColName) differences = true;
                                if (modelColumnType != col.CLRType) differences = true;
                                if (!modelColumnDbType.Equals(col.DBType, StringComparison.InvariantCultureIgnoreCase)) differences = true;
                                bool modelColumnIsNullable = xe_Column.GetAttribute("CanBeNull") == "true";
                                if (modelColumnIsNullable != col.IsNullable) differences = true;

                                oldSignature = oldSignature + modelColumnName + " " + modelColumnDbType + ", ";
                            }
                            else
                            {
                                differences = true;
                            }
                            newSignature = newSignature + col.ColName + " " + col.DBType + ", ";

                            index++;
                        }

                        if (modelColumns.Count > returnType.Count)
                        {
                            // Extra model columns are a difference and appear only in
                            // oldSignature.
                            differences = true;
                            index = returnType.Count;
                            for (; index < modelColumns.Count; index++)
                            {
                                XmlElement xe_Column = (XmlElement)modelColumns[index];
                                string attrName = xe_Column.GetAttribute("Name");
                                string attrType = xe_Column.GetAttribute("Type");
                                string attrDbType = xe_Column.GetAttribute("DbType");
                                oldSignature = oldSignature + attrName + " " + attrDbType + ", ";
                            }
                        }

                        // Trims the trailing ", " and closes the brace on each side that listed
                        // columns.
                        if (modelColumns.Count > 0) oldSignature = oldSignature.Substring(0, oldSignature.Length - 2) + "}";
                        if (returnType.Count > 0) newSignature = newSignature.Substring(0, newSignature.Length - 2) + "}";

                    }
                    else
                    {
                        //oh dear - couldnt determine return type, maybe its a sproc with multiple resultsets...

                        if (modelColumns.Count > 0)
                        {
                            //hmm, we used to show a ResultSet, but not any more, so flag as different
                            differences = true;
                            oldSignature = oldSignature + "\r\n  , returning {";
                            foreach (XmlElement xe_Column in modelColumns)
                            {
                                oldSignature = oldSignature + xe_Column.GetAttribute("Name") + " " + xe_Column.GetAttribute("DbType") + ", ";
                            }
                            oldSignature = oldSignature.Substring(0, oldSignature.Length - 2) + "}";
                        }
                        else if (xe_Return != null)
                        {
                            //the model shows a simple return type; flag as different unless it is an int
                            string attrType = xe_Return.GetAttribute("Type");
                            // AddToDBML writes int when no result set is found, so that model
                            // entry still matches.
                            if (attrType != "int") differences = true;
                            oldSignature = oldSignature + "\r\n  , returning " + attrType;
                        }
                        else
                        {
                            // we need to indicate there is a difference, but we can't work out the new signature.
                            oldSignature = oldSignature + ", no or unknown return type";
                            differences = true;
                        }

                        // The new side shows int, as AddToDBML would write for this object now.
                        newSignature = newSignature + "\r\n  , returning int";
                    }

                }
            }
            catch (Exception ex)
            {
                // Failures are reported as unchanged, so callers must check errorMessage to tell a
                // failure from a match.
                errorMessage = "HasChanged failed for stored procedure or function " + this.ProcedureName + ". " + ex.Message;
                differences = false;
            }

            return differences;
        }


        #endregion // DMBL methods
    }
}
