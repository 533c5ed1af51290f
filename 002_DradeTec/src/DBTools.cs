/*
 * Connection and type-mapping helpers for the schema tools. ValidateConnectString puts the
 * project's App_Data folder into a connect string that uses a DataDirectory file path. It then
 * loops, trying to connect and read the server's major version, and asks the user for new
 * credentials after each failed attempt. The loop ends when a supported server answers, when the
 * version is unsupported, or when the user cancels. The two mapping methods translate between SQL
 * Server type names and .NET type names as strings, and each falls back to a default for any name
 * it does not list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

namespace DradeTec
{
    /// <summary>
    /// Database schema, available table name and other DB-related utilities
    /// </summary>
    class DBTools
    {
        /// <summary>
        /// Tries to connect to the specified connect string, prompts the user for 
        /// a username/password if this fails.
        /// </summary>
        /// <param name="connectString">The SQL Server 2000/2005/2008 database connect string to use. If the connection fails, the code will prompt the user for an alternative connect string, and pass it to the caller ref parameter.</param>
        /// <param name="projectPath">The full path to the project file; needed to determine where the application stores any App_Data files referenced using the |datadirectory| syntax.</param>
        /// <returns>true if connect string validation succeeded, false if the user did not specific the necessary credentials/type.</returns>
        public static bool ValidateConnectString(ref string connectString, out bool persistConnectString, out DBServerVersion dbServerVersion, string projectPath)
        {
            // Set before anything else so every return path leaves the out values assigned; after
            // the loop persistConnectString holds the choice from the last dialog, if a dialog was
            // shown.
            persistConnectString = false;

            //is this a local database file hosted in App_Data?
            //Substitute the |DataDirectory| string with the actual location - needed for server migration
            dbServerVersion = DBServerVersion.Unknown;

            // Only rewritten when both markers are present, matched case-insensitively. The
            // project's App_Data folder replaces the first |DataDirectory| token, and the 15
            // skipped characters are that token's length, so the text after it is kept:
            // "AttachDbFilename=|DataDirectory|db.mdf" becomes "AttachDbFilename=" plus the
            // App_Data path plus "db.mdf".
            if (connectString.IndexOf("AttachDbFilename", StringComparison.InvariantCultureIgnoreCase) >= 0 &&
                connectString.IndexOf("|DataDirectory|", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                
                int dataDirectoryIndex = connectString.IndexOf("|DataDirectory|", StringComparison.InvariantCultureIgnoreCase);
                string appDataPath = Path.Combine(Path.GetDirectoryName(projectPath), "App_Data");
                connectString = connectString.Substring(0, dataDirectoryIndex) + appDataPath + connectString.Substring(dataDirectoryIndex + 15);
            }

            // Each pass tries the current connect string once; the loop ends on success, on an
            // unsupported server, or when the password dialog is cancelled.
            bool connected = false;

            while (!connected)
            {

                try
                {
                    using (DBSchemaDataContext ctx = new DBSchemaDataContext(connectString))
                    {
                        // Any exception while connecting or querying, other than
                        // NotSupportedException, goes to the general catch below and starts the
                        // credential prompt.
                        System.Collections.Generic.IEnumerable<String> serverVersions = ctx.ExecuteQuery<String>("select serverproperty('ProductVersion') as version");
                        string serverVersionNumber = serverVersions.FirstOrDefault().Trim();
                        //the number could be of format 10.0.1234.5678; only the major version is used
                        if (serverVersionNumber.Contains("."))
                            serverVersionNumber = serverVersionNumber.Substring(0, serverVersionNumber.IndexOf("."));
                        // The major version number is cast straight to DBServerVersion, so the
                        // check below depends on the enum's member values; "10.0.1234.5678" gives
                        // 10 here, and a value with no dot is parsed whole.
                        dbServerVersion = (DBServerVersion)int.Parse(serverVersionNumber);

                        // Only the SQL Server 2000, 2005 and 2008 members pass; any other version
                        // ends the loop with false, and dbServerVersion then holds the parsed
                        // value.
                        if (dbServerVersion != DBServerVersion.SQL2000 &&
                            dbServerVersion != DBServerVersion.SQL2005 &&
                            dbServerVersion != DBServerVersion.SQL2008)
                            throw new System.NotSupportedException();

                        connected = true;
                        break;

                    }
                }
                catch (System.NotSupportedException)
                {
                    // The user is told that the version is unsupported, and the method returns
                    // false without asking for credentials.
                    connected = false;
                    MessageBox.Show("This version of Garbelio DBML Tools only support SQL Server 2000, 2005 and 2008.\r\n\r\nPlease visit http://www.garbelio.example/dbmltools/ for information on support for other database versions.",
                        AddinSettings.Settings.AppName);
                    break;

                }
                catch
                {
                    // The dialog starts from the string that just failed, and the string it
                    // returns is tried on the next pass.
                    PasswordDialog pd = new PasswordDialog();
                    pd.ConnectString = connectString;

                    // The wait cursor is turned off while the dialog is open and restored
                    // afterwards, so the user has a normal cursor in the dialog.
                    bool wasUsingWaitCursor = Application.UseWaitCursor;
                    Application.UseWaitCursor = false;
                    DialogResult result = pd.ShowDialog();
                    Application.UseWaitCursor = wasUsingWaitCursor;

                    // Cancel returns false; the connectString ref keeps the last string that was
                    // tried.
                    if (result == DialogResult.Cancel)
                    {
                        connected = false;
                        break;
                    }

                    connectString = pd.ConnectString;
                    // Taken from each dialog, so the last dialog the user accepts decides whether
                    // the caller should store the string.
                    persistConnectString = pd.PersistPassword;
                }
            }

            return connected;
        }

        /// <summary>
        /// Maps a SQL Server type name to a .NET type name, matching case-insensitively, so
        /// "NVARCHAR" hits the nvarchar case. Names not listed fall through to System.String at the
        /// end, and a null typeName throws at ToLower.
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
                    return "System.DateTime";
                case "datetime2":
                    return "System.DateTime";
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
                    // A char(1) or nchar(1) becomes System.Char; any other length breaks out of
                    // the switch and gets System.String from the final return, so char(10) maps to
                    // a string.
                    if (maxLength == 1)
                        return "System.Char";
                    else
                        break;
                case "nchar":
                    if (maxLength == 1)
                        return "System.Char";
                    else
                        break;
                case "xml":
                    return "System.Xml.Linq.XElement";
                case "sysname":
                    return "System.String";
                case "datetimeoffset":
                    return "System.DateTimeOffset";
                case "hierarchyid":
                    return "System.String";
                case "geometry":
                    return "System.Data.Linq.Binary";
                case "geography":
                    return "System.Data.Linq.Binary";

            }

            // Default for every name the switch does not return for, including char and nchar
            // longer than one.
            return "System.String";
        }

        /// <summary>
        /// Maps a .NET type name back to SQL column type text, case-insensitively, and adds " not
        /// null" when nullable is false: ("System.Int32", false) gives "int not null", and
        /// ("System.String", true) gives "nvarchar(255)".
        /// </summary>
        internal static string DBTypeFromCLRType(string clrType, bool nullable)
        {
            string result = null;
            switch (clrType.ToLower())
            {
                case "system.string":
                    result = "nvarchar(255)";
                    break;
                case "system.int64":
                    result = "bigint";
                    break;
                case "system.int32":
                    result = "int";
                    break;
                case "system.int16":
                    result = "smallint";
                    break;
                case "system.data.linq.binary":
                    result = "varbinary(max)";
                    break;
                case "system.boolean":
                    result = "bit";
                    break;
                case "system.datetime":
                    result = "datetime";
                    break;
                case "system.decimal":
                    result = "decimal";
                    break;
                case "system.double":
                    result = "float";
                    break;
                case "system.guid":
                    result = "uniqueidentifier";
                    break;
                case "system.single":
                    result = "real";
                    break;
                case "system.byte":
                    result = "tinyint";
                    break;
                case "system.datetimeoffset":
                    result = "datetime";
                    break;
                case "system.sbyte":
                    result = "smallint";
                    break;
                case "system.timespan":
                    result = "time";
                    break;
                case "system.xml.linq.xelement":
                    result = "xml";
                    break;

                // Any type name not listed becomes binary, and the nullability suffix is still
                // added.
                default:
                    result = "binary";
                    break;
            }

            return result + (nullable ? String.Empty : " not null");
        }
    }
    
}
