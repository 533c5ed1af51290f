using System;
using System.Collections.Generic;
using System.Linq;

using System.Data.Linq;

namespace Garbelio.DBMLTools.Runtime
{
    class DBTools
    {
        /// <summary>
        /// Uses the major part of ProductVersion, which maps to the enum values of the three
        /// supported versions. Any other version throws NotSupportedException.
        /// </summary>
        internal static DBServerVersion GetDBServerVersion(DataContext dc)
        {
            var v = (IEnumerable<string>)dc.ExecuteQuery(typeof(string), "select serverproperty('ProductVersion') as version");
            // Example: "10.0.1600.22" is cut to "10" before it is parsed.
            string s = (v.FirstOrDefault()).Trim();
            if (s.Contains("."))
                s = s.Substring(0, s.IndexOf("."));
            DBServerVersion r = (DBServerVersion)int.Parse(s);
            if (r != DBServerVersion.SQL2000 && r != DBServerVersion.SQL2005 && r != DBServerVersion.SQL2008)
                throw new NotSupportedException();

            return r;
        }

        /// <summary>
        /// Quotes a string as an SQL string literal, or returns "null" for a null string.
        /// SQ is short for "SQL quoted".
        /// </summary>
        internal static string SQ(string param)
        {
            return param == null ? "null" : "'" + param.Replace("'", "''") + "'";
        }
    }
}
