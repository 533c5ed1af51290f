/*
 * Holds one parameter of a stored procedure or function as read by DBProcedure.GetProcedures. It
 * maps the parameter's SQL Server type to the CLR type and DbType text that DBProcedure writes to
 * DBML and compares against it. ParameterID 0 marks a function's return value rather than a real
 * parameter. Type classification is delegated to DBColumn and DBTools.
 */
using System;
using System.Data.Linq;
using System.Web.Services;


namespace DradeTec
{
    class DBProcedureParameter
    {
        #region Parameter Properties

        internal int ObjectID { get; set; }

        internal int ParameterID { get; set; }

        internal string ParamName { get; set; }

        internal string EscapedParamName
        {
            get
            {
                string parameterName = this.ParamName;
                if (!string.IsNullOrEmpty(parameterName))
                {
                    if (parameterName.StartsWith("@")) parameterName = parameterName.Substring(1);
                    return parameterName;
                }
                return null;
            }
            private set
            {
            }
        }

        /// <summary>
        /// ID 0 is the catalog's return-value slot; DBProcedure skips such entries when writing
        /// Parameter elements.
        /// </summary>
        internal bool IsReturnValue
        {
            get
            {
                return this.ParameterID == 0;
            }
            private set
            {
            }
        }

        internal bool IsOutParameter { get; set; }

        internal string TypeName { get; set; }

        /// <summary>
        /// Length in bytes as read from the catalog; DBType renders -1 as (max) and adds no length
        /// for 0.
        /// </summary>
        internal short MaxLength { get; set; }

        internal byte Precision { get; set; }

        internal byte Scale { get; set; }

        /// <summary>
        /// The procedure's schema and name, e.g. "dbo.GetOrders"; FullName adds the parameter's
        /// name, as DBColumn.FullName does for a column.
        /// </summary>
        internal string ProcedureName { get; set; }

        public string FullName
        {
            get { return ProcedureName + "." + ParamName; }
        }

        /// <summary>
        /// The type rules are DBColumn's, for a column of the parameter's type.
        /// </summary>
        public bool IsUnicode
        {
            // Each call builds a throwaway DBColumn carrying only TypeName, so the answer can
            // depend on the type name alone.
            get { return new DBColumn { TypeName = TypeName }.IsUnicode; }
        }

        public bool MaxLengthApplies
        {
            get { return new DBColumn { TypeName = TypeName }.MaxLengthApplies; }
        }

        public bool PrecisionScaleApplies
        {
            get { return new DBColumn { TypeName = TypeName }.PrecisionScaleApplies; }
        }

        #endregion // Parameter Properties

        #region DMBL methods

        public string CLRType
        {
            get
            {
                return DBTools.CLRTypeFromDBType(this.TypeName, this.MaxLength);
            }
        }

        /// <summary>
        /// Builds the DbType text for DBML. Fixed-size types keep their name, and sized types gain
        /// a length, e.g. varchar with MaxLength 20 gives "varchar(20)" and -1 gives
        /// "varchar(max)". Types without a direct DBML form are mapped: sql_variant to Variant,
        /// timestamp to rowversion, hierarchyid to nvarchar, and geometry and geography to
        /// varbinary.
        /// </summary>
        public string DBType
        {
            get
            {
                string maxLength = string.Empty;
                // Matching ignores case, but the returned text keeps TypeName's original case.
                switch (this.TypeName.ToLower())
                {
                    case "uniqueidentifier":
                    case "smalldatetime":
                    case "image":
                    case "datetime":
                    case "bit":
                    case "text":
                    case "tinyint":
                    case "smallint":
                    case "int":
                    case "ntext":
                    case "bigint":
                    case "xml":
                    case "real":
                    case "money":
                    case "float":
                    case "smallmoney":
                        return this.TypeName;
                    case "sql_variant":
                        return "Variant";
                    case "timestamp":
                        return "rowversion";

                    case "decimal":
                    case "numeric":
                        // Precision and scale are written whenever precision is positive, so
                        // decimal(10,0) keeps its precision.
                        return "decimal" + ((this.Precision > 0) ? "(" + this.Precision + "," + this.Scale + ")" : "");

                    case "varbinary":
                    case "varchar":
                    case "char":
                    case "binary":
                        if (this.MaxLength > 0) maxLength = "(" + this.MaxLength.ToString() + ")";
                        else if (this.MaxLength == -1) maxLength = "(max)";
                        return this.TypeName + maxLength;

                    case "nvarchar":
                    case "nchar":
                    case "sysname":
                        //as per sql docs on sql_variant, nvarchar columns return the mmAxLength in bytes, not double-byte chars
                        if (this.MaxLength > 0) maxLength = "(" + (this.MaxLength / 2).ToString() + ")";
                        else if (this.MaxLength == -1) maxLength = "(max)";
                        return this.TypeName + maxLength;

                    case "hierarchyid":
                        return "nvarchar";
                    case "geometry":
                    case "geography":
                        return "varbinary";
                    default:
                        return this.TypeName;
                }
            }
        }
        #endregion // DBML methods

    }
}
