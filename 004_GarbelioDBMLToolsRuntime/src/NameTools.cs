using System;
using System.Linq;

namespace Garbelio.DBMLTools.Runtime
{
    /// <summary>
    /// Methods for working with SQL Server names - escaping qualifiers for schema/table names, escaping names containing special characters or SQL keywords
    /// </summary>
    static class NameTools
    {
        /// <summary>
        /// Checks whether a name contains special characters or is an SQL keyword (e.g. "order") and escapes it with brackets for SQL Server.
        /// </summary>
        public static string EscapeName(this string nameToEscape)
        {
            // Needed only as the out target of int.TryParse, whose value is not used.
            int i = 0;
            // A name is bracketed if it has any of these characters, matches a listed keyword as a
            // whole name in any case, or parses as an integer. Any other name is returned as it
            // is.
            if (nameToEscape.Contains(" ") || nameToEscape.Contains(".") || nameToEscape.Contains(",") || nameToEscape.Contains("+") ||
                nameToEscape.Contains("-") || nameToEscape.Contains("'") || nameToEscape.Contains("\"") || nameToEscape.Contains("\\") ||
                nameToEscape.Contains("/") || nameToEscape.Contains("!") || nameToEscape.Contains("[") || nameToEscape.Contains("]") ||
                nameToEscape.Contains("&") || nameToEscape.Contains("|") || nameToEscape.Contains("(") || nameToEscape.Contains(")") ||
                nameToEscape.Contains("{") || nameToEscape.Contains("}") || nameToEscape.Contains("=") || nameToEscape.Contains("<") ||
                nameToEscape.Contains(">") || nameToEscape.Contains(":") || nameToEscape.Contains(";") || nameToEscape.Contains("*") ||
                nameToEscape.Contains("?") || nameToEscape.Contains("^") || nameToEscape.Contains("%") || nameToEscape.Contains("~") ||
                // Only check for keywords as whole names, not as prefixes in names: 
                nameToEscape.Equals("order", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("update", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("insert", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("select", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("group", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("schema", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("database", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("primary", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("as", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("create", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("procedure", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("drop", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("alter", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("index", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("constraint", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("primary", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("key", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("set", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("inner", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("left", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("right", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("outer", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("cross", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("join", StringComparison.InvariantCultureIgnoreCase) ||
                nameToEscape.Equals("contains", StringComparison.InvariantCultureIgnoreCase) ||
                int.TryParse(nameToEscape, out i))
            {
                // Name contains special characters or is a reserved SQL Server keyword - add brackets "[MyName]".
                return "[" + nameToEscape.Replace("]", "]]") + "]";
            }
            else
                return nameToEscape;
        }

        /// <summary>
        /// Example: "dbo" and "order" give "dbo.[order]".
        /// </summary>
        internal static string QualifyTableName(string schemaName, string tableName)
        {
            return EscapeName(schemaName) + "." + EscapeName(tableName);
        }

        /// <summary>
        /// Extracts name schema name and table name from a fully qualified table name. 
        /// Allows separate schema and table name variables to be populated from a qualified name string.
        /// </summary>
        internal static void UnQualifyTableName(string qualifiedTableName, out string schemaName, out string tableName)
        {
            // When there is no dot, the schema stays empty and the whole string is the table name.
            schemaName = "";
            tableName = qualifiedTableName;
            // The split is at the first dot, so "a.b.c" gives the schema "a" and the table "b.c".
            if(tableName.Contains("."))
            {
                schemaName = tableName.Substring(0, tableName.IndexOf("."));
                tableName = tableName.Substring(tableName.IndexOf(".") + 1);
            }
            // Both parts are unbracketed, and doubled "]]" inside them is left as it is.
            if(tableName.StartsWith("[") && tableName.EndsWith("]"))
            {
                tableName = tableName.Substring(1, tableName.Length - 2);
            }
            if(schemaName.StartsWith("[") && schemaName.EndsWith("]"))
            {
                schemaName = schemaName.Substring(1, schemaName.Length - 2);
            }
        }

        /// <summary>
        /// Quotes a string as an SQL Unicode string literal, or returns "null" for a null string.
        /// SQ is short for "SQL quoted".
        /// </summary>
        public static string SQ(string text)
        {
            // Example: O'Neil becomes N'O''Neil'.
            return text == null ? "null" : "N'" + text.Replace("'", "''") + "'";
        }
    }
}
