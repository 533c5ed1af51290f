/*
 * Builds documentation text for a generated entity and its members from two optional sources
 * loaded at construction: extended properties and index definitions, each fetched only when the
 * preferences enable it. Both description methods put together the matching description, then a
 * list of indexes, then an optional name prefix. Both methods read the stored preferences, which
 * the parameterless constructor leaves null, so only the constructor that takes preferences
 * prepares them for use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DradeTec
{
    internal class DocumentationBase
    {
        private DocumentationPreferences _docPrefs;

        public DocumentationBase() { }

        public DocumentationBase(string qualifiedTableName, DocumentationPreferences docPrefs)
        {
            TableName = qualifiedTableName;
            _docPrefs = docPrefs;

            if (docPrefs.UseExtendedProperties)
            {
                ExtendedProperties = DBExtendedProperty.GetTableExtendedProps(docPrefs.ConnectString, qualifiedTableName, docPrefs.ExtendedPropertyName, (DBServerVersion)docPrefs.DBServerVersion);
            }
            if (docPrefs.UseIndexDefinitions)
            {
                // DBServerVersion is stored as a number and is cast to the enum here; index
                // loading opens its own data context from ConnectString.
                Indexes = DBIndex.GetTableIndexes(docPrefs.ConnectString, qualifiedTableName, (DBServerVersion)docPrefs.DBServerVersion);
            }
        }

        public string TableName { get; set; }
        public List<DBIndex> Indexes { get; set; }
        public List<DBExtendedProperty> ExtendedProperties { get; set; }

        public string GetTableDescription()
        {
            string docText = null;

            if (ExtendedProperties != null && ExtendedProperties.Count > 0)
            {
                // The table's own description is the first extended property that has no column
                // name, and only a string value is used.
                object extPropDesc = ExtendedProperties.Where(ep => ep.ColumnName == null).Select(ep => ep.Value).FirstOrDefault();
                if (extPropDesc != null && extPropDesc.GetType() == typeof(string))
                {
                    docText = (string)extPropDesc;
                }
            }
            if (Indexes != null && Indexes.Count > 0)
            {
                // Every index is listed with its escaped column names, such as
                // "Indexes:\r\nPK_Orders (Id); \r\nIX_Date (OrderDate)".
                string indexText = "Indexes:\r\n" + string.Join("; \r\n", Indexes.Select(ti =>
                    ti.IndexName + " (" + string.Join(", ", ti.Columns.Select(col => col.EscapedColName).ToArray()) + ")").ToArray()
                    );
                if (indexText != null)
                {
                    if (docText != null)
                    {
                        docText = docText + "\r\n" + indexText;
                    }
                    else
                    {
                        docText = indexText;
                    }
                }
            }

            // With the prefix on, the text becomes "TableName: text", or just TableName when
            // neither source gave any text.
            if (_docPrefs.PrefixEntityDocWithTableName)
            {
                if (docText != null)
                {
                    docText = TableName + ": " + docText;
                }
                else
                {
                    docText = TableName;
                }
            }

            return docText;
        }

        public string GetColumnDescription(string columnName)
        {
            string docText = null;
            if (ExtendedProperties != null)
            {
                // A property matches when its column name equals the given name as stored or after
                // escaping, so callers may pass either form.
                object extPropDesc = ExtendedProperties.Where(ep => ep.ColumnName == columnName || (ep.ColumnName != null && NameTools.EscapeName(ep.ColumnName) == columnName)).Select(ep => ep.Value).FirstOrDefault();
                if (extPropDesc != null && extPropDesc.GetType() == typeof(string))
                {
                    docText = (string)extPropDesc;
                }
            }
            if (Indexes != null)
            {
                // Only indexes that contain the column, by escaped or raw name, are listed, and
                // the "Indexes:" header used for tables is left off.
                string indexText = string.Join("; \r\n", Indexes.Where(ix =>
                    ix.Columns.Where(col => col.EscapedColName == columnName || col.ColName == columnName).Select(col => col.EscapedColName).Count() > 0)
                    .Select(ix =>
                    ix.IndexName + " (" + string.Join(", ", ix.Columns.Select(col => col.EscapedColName).ToArray()) + ")").ToArray()
                    );
                // When no index contains the column, the join is empty and nothing is added.
                if (indexText != null && indexText.Length > 0)
                {
                    if (docText != null)
                    {
                        docText = docText + "\r\n" + indexText;
                    }
                    else
                    {
                        docText = indexText;
                    }
                }
            }

            if (_docPrefs.PrefixMemberDocWithColumnName)
            {
                if (docText != null)
                {
                    // The prefix uses columnName exactly as the caller passed it.
                    docText = TableName + "." + columnName + ": " + docText;
                }
                else
                {
                    docText = TableName + "." + columnName;
                }
            }

            return docText;
        }

    }
}
