/*
 * Keeps table and function schema names in a side file next to a DBML model, so that the model
 * itself can carry unqualified names. The constructor picks one of four paths from the schema-less
 * preference and from whether fileName + ".schemaInfo" exists: split the names and record their
 * schemas, restore qualified names and delete the side file, load the side file, or start empty.
 * After that, the Get and Set methods look up or upsert records keyed by database name and code
 * name. Save writes the records only in schema-less mode.
 */
using System;
using System.Xml;
using System.Linq;
using System.Windows.Forms;
using BrinoTia;

namespace IxroTro
{
    class DBMLSchemaLessHandler
    {
        SyncPreferences _preferences;
        string _fileName;
        XmlDocument _dbmlFile;
        XmlNamespaceManager _nsm;
        /// <summary>
        /// Per-table and per-function schema records. Every constructor branch assigns this, and
        /// all lookups below read it.
        /// </summary>
        SchemaInfo _schemaInfo;

        /// <summary>
        /// Changes only the in-memory XmlDocument and the side file; nothing in this class writes
        /// the DBML document back to disk.
        /// </summary>
        internal DBMLSchemaLessHandler(SyncPreferences preferences, NamePreferences namePrefs, string fileName, XmlDocument dbmlFile, XmlNamespaceManager nsm)
        {
            _preferences = preferences;
            _fileName = fileName;
            _dbmlFile = dbmlFile;
            _nsm = nsm;
            if ((_preferences.SchemaLessMode) && (!System.IO.File.Exists(fileName+".schemaInfo")))
            {
                // With no side file yet, the schemas are taken from the qualified names still
                // present in the DBML.
                CreateSchemaInfo(); // from DBML, store Schemas in schemaInfo file;
            }
            else if( (!_preferences.SchemaLessMode) && (System.IO.File.Exists(fileName + ".schemaInfo")))
            {
                RestoreSchemaInfo(namePrefs); // from schemaInfo to DBML, form SchemaNames and Codenames in DBML, store schemas in OR Designer
            }
            else if( (_preferences.SchemaLessMode) && (System.IO.File.Exists(fileName + ".schemaInfo")))
            {
                LoadSchemaInfo(); // Load SchemaInfo file, strip schema names from DBML.
            }
            else
            {
                // Reached only with schema-less mode off and no side file; an empty record set
                // keeps the lookup methods working.
                _schemaInfo = new SchemaInfo();
            }
        }

        /// <summary>
        /// Returns whatever SchemaInfo.Save returns. Outside schema-less mode it returns null,
        /// because there the side file was either deleted by RestoreSchemaInfo or never existed.
        /// </summary>
        internal string Save()
        {
            if (_preferences.SchemaLessMode)
            {
                return _schemaInfo.Save(_fileName);
            }
            else
            {
                return null;
            }
        }
        private void LoadSchemaInfo()
        {
            _schemaInfo = SchemaInfo.GetSchemaInfo(_fileName);
        }

        /// <summary>
        /// For each Table and each Function, finds the stored schema by Name and by Member or
        /// Method, writes the schema-qualified name back, and fills in a missing code name from the
        /// naming preferences. An empty code name falls back to the Name, which matches the
        /// base-name fallback used when the records were created. Always returns true.
        /// </summary>
        private bool RestoreSchemaInfo(NamePreferences namePrefs)
        {
            _schemaInfo = SchemaInfo.GetSchemaInfo(_fileName);
            foreach (XmlElement tableElement in _dbmlFile.DocumentElement.SelectNodes("dbml:Table",_nsm))
            {
                string name = tableElement.GetAttribute("Name");
                string codename = tableElement.GetAttribute("Member");
                if (string.IsNullOrEmpty(codename))
                {
                    codename = name;
                }
                var schemaName = GetTableSchemaName(name, codename);
                tableElement.SetAttribute("Name", NameTools.QualifyTableName(schemaName, name));
                // The check here is for an absent attribute, not an empty one. An empty Member is
                // left as it is, and only an element with no Member at all gets a generated name.
                if (!tableElement.HasAttribute("Member"))
                {
                    tableElement.SetAttribute("Member", NameTools.MemberName(name, namePrefs.EntitySetPrefs, schemaName, NameContextEnum.Entity));
                }
            }
            foreach (XmlElement procElement in _dbmlFile.DocumentElement.SelectNodes("dbml:Function",_nsm))
            {
                string name = procElement.GetAttribute("Name");
                string codename = procElement.GetAttribute("Method");
                if (string.IsNullOrEmpty(codename))
                {
                    codename = name;
                }
                var schemaName = GetFunctionSchemaName(name, codename);
                procElement.SetAttribute("Name", NameTools.QualifyTableName(schemaName, name));
                if (!procElement.HasAttribute("Method"))
                {
                    procElement.SetAttribute("Method", NameTools.MemberName(name, namePrefs.ProcedurePrefs, schemaName, NameContextEnum.Procedure));
                }
            }
            // Runs only after both loops finish, so the side file is removed only once every
            // element has been requalified.
            SchemaInfo.Delete(_fileName);
            return true;
        }

        /// <summary>
        /// Splits each qualified Name into schema and base name and keeps only the base name in the
        /// DBML. It records (base name, code name, schema), where an empty Member or Method falls
        /// back to the base name, so RestoreSchemaInfo and the lookups later match the same pair.
        /// Always returns true.
        /// </summary>
        private bool CreateSchemaInfo()
        {
            _schemaInfo = new SchemaInfo();
            foreach (XmlElement tableElement in _dbmlFile.DocumentElement.SelectNodes("dbml:Table", _nsm))
            {
                string schemaName = null;
                string baseName = null;
                string name = tableElement.GetAttribute("Name");
                NameTools.UnQualifyTableName(name, out schemaName, out baseName);
                tableElement.SetAttribute("Name", baseName);
                string codename = tableElement.GetAttribute("Member");
                if (string.IsNullOrEmpty(codename))
                {
                    codename = baseName;
                }
                _schemaInfo.Tables.Add(new DBObjectSchema() { Name = baseName, Member = codename, Schema = schemaName });
            }
            foreach (XmlElement procElement in _dbmlFile.DocumentElement.SelectNodes("dbml:Function", _nsm))
            {
                string schemaName = null;
                string baseName = null;
                string name = procElement.GetAttribute("Name");
                NameTools.UnQualifyTableName(name, out schemaName, out baseName);
                procElement.SetAttribute("Name", baseName);
                string codename = procElement.GetAttribute("Method");
                if (string.IsNullOrEmpty(codename))
                {
                    codename = baseName;
                }
                _schemaInfo.Procedures.Add(new DBObjectSchema() { Name = baseName, Member = codename, Schema = schemaName });
            }
            return true;
        }

        /// <summary>
        /// Strips one pair of enclosing square brackets, so "[Orders]" and "Orders" find the same
        /// record. Both the name and the code name must match, ignoring case. Returns null when
        /// nothing matches; if there are duplicates, the first one wins.
        /// </summary>
        internal string GetTableSchemaName(string dbObjectName, string codeObjectName)
        {
            if( (dbObjectName.StartsWith("[")) && (dbObjectName.EndsWith("]")) )
            {
                dbObjectName = dbObjectName.Substring(1, dbObjectName.Length - 2);
            }
            var dbObject = _schemaInfo.Tables.Where(si => (si.Name.Equals(dbObjectName, StringComparison.InvariantCultureIgnoreCase) && (si.Member.Equals(codeObjectName, StringComparison.InvariantCultureIgnoreCase)))).FirstOrDefault();
            if (dbObject != null)
            {
                return dbObject.Schema;
            }
            return null;
        }

        /// <summary>
        /// Upsert: updates the schema of the matching record, or appends a new record under the
        /// unbracketed name, and returns the record either way. The change stays in memory until
        /// Save writes it.
        /// </summary>
        internal DBObjectSchema SetTableSchemaName(string dbObjectName, string codeObjectName, string schemaName)
        {
            if ((dbObjectName.StartsWith("[")) && (dbObjectName.EndsWith("]")))
            {
                dbObjectName = dbObjectName.Substring(1, dbObjectName.Length - 2);
            }
            var dbObject = _schemaInfo.Tables.Where(si => (si.Name.Equals(dbObjectName, StringComparison.InvariantCultureIgnoreCase) && (si.Member.Equals(codeObjectName, StringComparison.InvariantCultureIgnoreCase)))).FirstOrDefault();
            if (dbObject != null)
            {
                dbObject.Schema = schemaName;
            }
            else
            {
                dbObject = new DBObjectSchema() { Name = dbObjectName, Member = codeObjectName, Schema = schemaName };
                _schemaInfo.Tables.Add(dbObject);
            }
            return dbObject;
        }

        /// <summary>
        /// Same lookup as GetTableSchemaName, run against the Procedures list.
        /// </summary>
        internal string GetFunctionSchemaName(string dbObjectName, string codeObjectName)
        {
            if ((dbObjectName.StartsWith("[")) && (dbObjectName.EndsWith("]")))
            {
                dbObjectName = dbObjectName.Substring(1, dbObjectName.Length - 2);
            }
            var dbObject = _schemaInfo.Procedures.Where(si => (si.Name.Equals(dbObjectName, StringComparison.InvariantCultureIgnoreCase) && (si.Member.Equals(codeObjectName, StringComparison.InvariantCultureIgnoreCase)))).FirstOrDefault();
            if (dbObject != null)
            {
                return dbObject.Schema;
            }
            return null;
        }

        /// <summary>
        /// Same upsert as SetTableSchemaName, run against the Procedures list.
        /// </summary>
        internal DBObjectSchema SetFunctionSchemaName(string dbObjectName, string codeObjectName, string schemaName)
        {
            if ((dbObjectName.StartsWith("[")) && (dbObjectName.EndsWith("]")))
            {
                dbObjectName = dbObjectName.Substring(1, dbObjectName.Length - 2);
            }
            var dbObject = _schemaInfo.Procedures.Where(si => (si.Name.Equals(dbObjectName, StringComparison.InvariantCultureIgnoreCase) && (si.Member.Equals(codeObjectName, StringComparison.InvariantCultureIgnoreCase)))).FirstOrDefault();
            if (dbObject != null)
            {
                dbObject.Schema = schemaName;
            }
            else
            {
                dbObject = new DBObjectSchema() { Name = dbObjectName, Member = codeObjectName, Schema = schemaName };
                _schemaInfo.Procedures.Add(dbObject);
            }
            return dbObject;
        }

    }
}
