/*
 * Maps SQL Server store type names to CSDL primitive types and back, reports which store types
 * take a length or an identity facet, and renders a store type as DDL text. Store names are
 * matched after invariant lower-casing, with null treated as empty, so unknown or null names fall
 * to each switch's default. Describe relies on MaxLengthApplies to decide whether a length suffix
 * applies.
 */
using System;

namespace GarbelioEDMXTools
{
    /// <summary>
    /// SQL Server store types: their CSDL types, their facets and their DDL text.
    /// </summary>
    internal static class StoreTypes
    {
        public static CSDLType CSDLTypeFromSSDLType(string storeType)
        {
            // Null becomes empty, and empty matches no case, so it gets the default result.
            switch ((storeType ?? String.Empty).ToLowerInvariant())
            {
                case "bigint":
                    return new CSDLType("Int64", false);
                case "binary":
                case "timestamp":
                case "rowversion":
                case "image":
                case "varbinary":
                    return new CSDLType("Binary", false);
                case "bit":
                    return new CSDLType("Boolean", false);
                case "char":
                case "text":
                case "varchar":
                    return new CSDLType("String", false);
                case "date":
                case "datetime":
                case "datetime2":
                case "smalldatetime":
                    return new CSDLType("DateTime", false);
                case "time":
                    return new CSDLType("Time", false);
                case "datetimeoffset":
                    return new CSDLType("DateTimeOffset", false);
                case "decimal":
                case "numeric":
                case "money":
                case "smallmoney":
                    return new CSDLType("Decimal", false);
                case "float":
                    return new CSDLType("Double", false);
                case "real":
                    return new CSDLType("Single", false);
                case "int":
                    return new CSDLType("Int32", false);
                case "smallint":
                    return new CSDLType("Int16", false);
                case "tinyint":
                    return new CSDLType("Byte", false);
                case "uniqueidentifier":
                    return new CSDLType("Guid", false);
                case "geography":
                    return new CSDLType("Geography", false);
                case "geometry":
                    return new CSDLType("Geometry", false);
                // The second argument is true only on this branch, which also covers null, empty
                // and any unlisted name.
                default:
                    // nchar, nvarchar, ntext, xml, sysname
                    return new CSDLType("String", true);
            }
        }

        /// <summary>
        /// Unlike the store names, csdlType is matched case-sensitively; a null or unknown value
        /// reaches the default. The round trip is lossy: "datetime2" maps to DateTime and back to
        /// "datetime", and "money" maps to Decimal and back to "decimal". The unicode and
        /// fixedLength flags matter only for String and Binary.
        /// </summary>
        public static string SSDLTypeFromCSDLType(string csdlType, bool unicode, bool fixedLength)
        {
            switch (csdlType)
            {
                case "String":
                    return unicode ? (fixedLength ? "nchar" : "nvarchar") : (fixedLength ? "char" : "varchar");
                case "Binary":
                    return fixedLength ? "binary" : "varbinary";
                case "Int64":
                    return "bigint";
                case "Int32":
                    return "int";
                case "Int16":
                    return "smallint";
                case "Byte":
                    return "tinyint";
                case "Boolean":
                    return "bit";
                case "DateTime":
                    return "datetime";
                case "DateTimeOffset":
                    return "datetimeoffset";
                case "Time":
                    return "time";
                case "Decimal":
                    return "decimal";
                case "Double":
                    return "float";
                case "Single":
                    return "real";
                case "Guid":
                    return "uniqueidentifier";
                case "Geography":
                    return "geography";
                case "Geometry":
                    return "geometry";
                default:
                    return "nvarchar";
            }
        }

        /// <summary>
        /// Only these six names take a length. Long types such as text, ntext and image return
        /// false, so Describe never gives them a suffix.
        /// </summary>
        public static bool MaxLengthApplies(string storeType)
        {
            switch ((storeType ?? String.Empty).ToLowerInvariant())
            {
                case "char":
                case "nchar":
                case "varchar":
                case "nvarchar":
                case "binary":
                case "varbinary":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only integer types and decimal/numeric qualify; money, smallmoney and float return
        /// false.
        /// </summary>
        public static bool IdentityApplies(string storeType)
        {
            switch ((storeType ?? String.Empty).ToLowerInvariant())
            {
                case "int":
                case "bigint":
                case "smallint":
                case "tinyint":
                case "decimal":
                case "numeric":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The type as written in DDL: type(n), type(max), decimal(p,s); timestamp is written as rowversion.
        /// </summary>
        public static string Describe(string storeType, int maxLength, int precision, int scale)
        {
            string type = storeType ?? String.Empty;
            switch (type.ToLowerInvariant())
            {
                case "timestamp":
                    // Any casing of "timestamp" yields lowercase "rowversion", and the length,
                    // precision and scale are ignored.
                    return "rowversion";
                case "decimal":
                case "numeric":
                    // The suffix is built on the caller's original casing, not the lowered copy:
                    // ("DECIMAL", 0, 18, 2) gives "DECIMAL(18,2)". A precision of 0 or less drops
                    // the suffix and ignores scale.
                    return precision > 0 ? type + "(" + precision + "," + scale + ")" : type;
                default:
                    if (MaxLengthApplies(type))
                    {
                        // maxLength 50 on "nvarchar" gives "nvarchar(50)", and -1 gives
                        // "nvarchar(max)". A value of 0, or any other negative, gives the bare
                        // type name.
                        return type + (maxLength > 0 ? "(" + maxLength + ")" : (maxLength == -1 ? "(max)" : String.Empty));
                    }
                    return type;
            }
        }
    }
}
