/*
 * Holds fixed string codes, one for each kind named by a field. They are static readonly fields
 * rather than constants, so they can be compared by value but cannot serve as switch case labels.
 */
using System;

namespace DradeTec
{
    internal sealed class NodeTypeCodes
    {
        public static readonly string DataContext = "DC";
        public static readonly string Table = "TABLE";
        public static readonly string Column = "COL";
        public static readonly string ColumnPK = "COLPK";
        public static readonly string AssociationWrapper = "REL";
        public static readonly string AssociationOneToOne = "REL11";
        public static readonly string AssociationOneToMany = "REL1M";
        public static readonly string IndexWrapper = "IDXW";
        public static readonly string Index = "IDX";
        public static readonly string IndexMember = "IDXMEMBER";
        public static readonly string ForeignKey = "FK";
        public static readonly string ForeignKeyReference = "FKR";
        public static readonly string StoredProcedure = "SP";
    }
}
