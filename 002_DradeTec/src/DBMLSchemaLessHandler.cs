/*
 * Switches a .dbml model between schema-qualified and schema-less names, keeping the removed
 * schema names in a side file named after the model plus ".schemaInfo". The handler's constructor
 * compares the SchemaLessMode preference with whether that side file exists. Entering the mode
 * strips schemas from Table and Function names into an in-memory SchemaInfo. Leaving the mode
 * writes them back into the XML and deletes the file, and the other cases load the file or start
 * empty. The DBML XmlDocument is edited in place and is not written here; Save only writes the
 * side file, and the Get and Set methods look up or upsert a schema by database name and code
 * member name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DradeTec
{
    class DBMLSchemaLessHandler
    {
        private SyncPreferences _preferences;
        private String _fileName;
        private XmlDocument _dbmlFile;
        private XmlNamespaceManager _nsm;
        /// <summary>
        /// Assigned in every constructor branch, and GetSchemaInfo never returns null, so Save and
        /// the lookups always have an instance.
        /// </summary>
        private SchemaInfo _schemaInfo;

        /// <summary>
        /// There are four cases by mode and side-file existence: on with no file creates, off with
        /// a file restores, on with a file loads, and off with no file starts empty. namePrefs is
        /// only used when restoring, to build missing member names.
        /// </summary>
        internal DBMLSchemaLessHandler(SyncPreferences preferences, NamePreferences namePrefs, String fileName, XmlDocument dbmlFile, XmlNamespaceManager nsm)
        {
            _preferences = preferences;
            _fileName = fileName;
            _dbmlFile = dbmlFile;
            _nsm = nsm;

            if (_preferences.SchemaLessMode && !System.IO.File.Exists(fileName + ".schemaInfo"))
            {
                // enable schemaless syncing
                CreateSchemaInfo();
            }
            else if (!_preferences.SchemaLessMode && System.IO.File.Exists(fileName + ".schemaInfo"))
            {
                // disable schemaless syncing
                RestoreSchemaInfo(namePrefs);
            }
            else if (_preferences.SchemaLessMode && System.IO.File.Exists(fileName + ".schemaInfo"))
            {
                LoadSchemaInfo();
            }
            else
            {
                _schemaInfo = new SchemaInfo();
            }
        }


        /// <summary>
        /// Returns the path of the written side file, or null when schema-less mode is off or the
        /// write fails; the DBML itself is not written here.
        /// </summary>
        internal String Save()
        {
            if (!_preferences.SchemaLessMode)
            {
                return null;
            }
            else
            {
                return _schemaInfo.Save(_fileName);
            }
        }

        private void LoadSchemaInfo()
        {
            _schemaInfo = SchemaInfo.GetSchemaInfo(_fileName);
        }


        /// <summary>
        /// Puts each stored schema back in front of the table and function names, then deletes the
        /// side file; always returns true.
        /// </summary>
        private bool RestoreSchemaInfo(NamePreferences namePrefs)
        {
            _schemaInfo = SchemaInfo.GetSchemaInfo(_fileName);

            // 1. grab the schema info
            // 2. restore the DBML to have schema names
            // 3. delete the SchemaInfo-file


            string tableName;
            string memberName;
            string schemaName;
            foreach (XmlElement table in _dbmlFile.DocumentElement.SelectNodes("dbml:Table", _nsm))
            {
                tableName = table.GetAttribute("Name");
                memberName = table.GetAttribute("Member");
                // This uses the same fallback as CreateSchemaInfo, so the lookup key matches the
                // Member that was recorded.
                if (string.IsNullOrEmpty(memberName)) { memberName = tableName; }

                // Comes back null when no record matches this name and member pair.
                schemaName = GetTableSchemaName(tableName, memberName);
                table.SetAttribute("Name", NameTools.QualifyTableName(schemaName, tableName));

                // Only a missing Member attribute is filled in, so a name already present is kept;
                // the generated name uses the entity-set naming preferences and the schema.
                if (!table.HasAttribute("Member"))
                {
                    table.SetAttribute("Member", NameTools.MemberName(tableName, namePrefs.EntitySetPrefs, schemaName, BrinoTia.NameContextEnum.Default));
                }
            }

            string functionName;
            string methodName;
            foreach (XmlElement func in _dbmlFile.DocumentElement.SelectNodes("dbml:Function", _nsm))
            {
                functionName = func.GetAttribute("Name");
                methodName = func.GetAttribute("Method");
                if (string.IsNullOrEmpty(methodName)) { methodName = functionName; }

                schemaName = GetFunctionSchemaName(functionName, methodName);
                func.SetAttribute("Name", NameTools.QualifyTableName(schemaName, functionName));

                if (!func.HasAttribute("Method"))
                {
                    // Functions get the same treatment for Method, built from the procedure naming
                    // preferences in the stored-procedure name context.
                    func.SetAttribute("Method", NameTools.MemberName(functionName, namePrefs.ProcedurePrefs, schemaName, BrinoTia.NameContextEnum.StoredProcName));
                }
            }


            // The file is deleted only after the XML has been requalified; a failed delete is
            // swallowed inside Delete.
            SchemaInfo.Delete(_fileName);

            return true;
        }

        /// <summary>
        /// Strips the schema from every table and function Name in the DBML and records name,
        /// member and schema for each, so RestoreSchemaInfo can reverse it. Nothing reaches disk
        /// until Save, and the method always returns true.
        /// </summary>
        private bool CreateSchemaInfo()
        {
            _schemaInfo = new SchemaInfo();

            // 1. separate the schema name from the table and function names
            // 2. save the info to a SchemaInfo-instance

            string schemaName;
            string tableName;
            string memberName;
            foreach (XmlElement table in _dbmlFile.DocumentElement.SelectNodes("dbml:Table", _nsm))
            {
                schemaName = null;
                tableName =null;

                tableName = table.GetAttribute("Name");
                // The same variable is both input and out target, so after this call tableName
                // holds only the unqualified part and schemaName holds the schema part.
                NameTools.UnQualifyTableName(tableName, out schemaName, out tableName);

                table.SetAttribute("Name",  tableName);

                memberName = table.GetAttribute("Member");
                // Member defaults to the unqualified name when absent, the same rule
                // RestoreSchemaInfo uses to build its lookup key.
                if (string.IsNullOrEmpty(memberName))
                {
                    memberName = tableName;
                }

                _schemaInfo.Tables.Add(new DBObjectSchema { Name = tableName, Member = memberName, Schema = schemaName });
            }

            string funcName;
            string methodName;
            foreach (XmlElement func in _dbmlFile.DocumentElement.SelectNodes("dbml:Function", _nsm))
            {
                schemaName =null;
                funcName =null;

                funcName = func.GetAttribute("Name");
                // Functions are split the same way as tables, but they go to the Procedures list
                // and key on Method instead of Member.
                NameTools.UnQualifyTableName(funcName, out schemaName, out funcName);

                func.SetAttribute("Name", funcName);

                methodName = func.GetAttribute("Method");
                if (string.IsNullOrEmpty(methodName))
                {
                    methodName = funcName;
                }

                _schemaInfo.Procedures.Add(new DBObjectSchema { Name = funcName, Member = methodName, Schema = schemaName });
            }

            return true;
        }

        #region Schemaless

        /// <summary>
        /// Strips one pair of surrounding square brackets, then returns the schema of the first
        /// table record whose Name and Member both match ignoring case, or null when none matches.
        /// For example, "[Orders]" with member "Orders" matches a record with Name "orders" and
        /// Member "ORDERS".
        /// </summary>
        internal String GetTableSchemaName(String dbObjectName, String codeObjectName)
        {
            if (dbObjectName.StartsWith("[") && dbObjectName.EndsWith("]"))
                dbObjectName = dbObjectName.Substring(1, dbObjectName.Length - 2);

            DBObjectSchema retVal = _schemaInfo.Tables
               .Where(si => si.Name.Equals(dbObjectName, StringComparison.InvariantCultureIgnoreCase)
                          && si.Member.Equals(codeObjectName, StringComparison.InvariantCultureIgnoreCase))
               .FirstOrDefault();

            if (retVal != null)
            {
                return retVal.Schema;
            }
            else return null;
        }

        /// <summary>
        /// Works as an upsert: it updates the schema of the first matching record, or appends a new
        /// record under the unbracketed name. It returns that record, which stays in the list that
        /// Save serializes.
        /// </summary>
        internal DBObjectSchema SetTableSchemaName(String dbObjectName, String codeObjectName, String schemaName)
        {
            if (dbObjectName.StartsWith("[") && dbObjectName.EndsWith("]"))
                dbObjectName = dbObjectName.Substring(1, dbObjectName.Length - 2);

            DBObjectSchema retval = _schemaInfo.Tables
                .Where(si => si.Name.Equals(dbObjectName, StringComparison.InvariantCultureIgnoreCase)
                         && si.Member.Equals(codeObjectName, StringComparison.InvariantCultureIgnoreCase))
                .FirstOrDefault();

            if (retval != null)
            {
                retval.Schema = schemaName;
            }
            else
            {
                retval = new DBObjectSchema() { Name = dbObjectName, Member = codeObjectName, Schema = schemaName };
                _schemaInfo.Tables.Add(retval);
            }
            return retval;
        }

        /// <summary>
        /// Procedure counterpart of GetTableSchemaName, searching Procedures with the same bracket
        /// stripping and case-insensitive match on both keys.
        /// </summary>
        internal String GetFunctionSchemaName(String dbObjectName, String codeObjectName)
        {
            if (dbObjectName.StartsWith("[") && dbObjectName.EndsWith("]"))
                dbObjectName = dbObjectName.Substring(1, dbObjectName.Length - 2);

            DBObjectSchema retVal = _schemaInfo.Procedures
              .Where(si => si.Name.Equals(dbObjectName, StringComparison.InvariantCultureIgnoreCase)
                          && si.Member.Equals(codeObjectName, StringComparison.InvariantCultureIgnoreCase))
              .FirstOrDefault();

            if (retVal != null)
            {
                return retVal.Schema;
            }
            else return null;
        }

        /// <summary>
        /// Procedure counterpart of SetTableSchemaName, upserting into Procedures.
        /// </summary>
        internal DBObjectSchema SetFunctionSchemaName(String dbObjectName, String codeObjectName, String schemaName)
        {
            if (dbObjectName.StartsWith("[") && dbObjectName.EndsWith("]"))
                dbObjectName = dbObjectName.Substring(1, dbObjectName.Length - 2);

            DBObjectSchema retval = _schemaInfo.Procedures
                .Where(si => si.Name.Equals(dbObjectName, StringComparison.InvariantCultureIgnoreCase)
                         && si.Member.Equals(codeObjectName, StringComparison.InvariantCultureIgnoreCase))
                .FirstOrDefault();

            if (retval != null)
            {
                retval.Schema = schemaName;
            }
            else
            {
                retval = new DBObjectSchema() { Name = dbObjectName, Member = codeObjectName, Schema = schemaName };
                _schemaInfo.Procedures.Add(retval);
            }
            return retval;
        }

        #endregion
    }

    /// <summary>
    /// XML-serialized record of removed schema names; FileName is written as a root attribute, and
    /// each list as a wrapper element with one Table or Procedure child per record.
    /// </summary>
    public class SchemaInfo
    {
        /// <summary>
        /// Both lists start empty rather than null, so callers can add to them directly.
        /// </summary>
        public SchemaInfo()
        {
            Tables = new List<DBObjectSchema>();
            Procedures = new List<DBObjectSchema>();
        }

        /// <summary>
        /// Never returns null: a missing file, or any read or deserialize error, yields an empty
        /// instance. FileName is always set to the side-file path, overriding whatever was stored
        /// in the file.
        /// </summary>
        public static SchemaInfo GetSchemaInfo(String modelFileName)
        {
            SchemaInfo retval = null;
            String infoFile = modelFileName + ".schemaInfo";
            try
            {
                if (System.IO.File.Exists(infoFile))
                {
                    System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(typeof(SchemaInfo));

                    System.IO.FileStream fs = new System.IO.FileStream(infoFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    retval = (DradeTec.SchemaInfo)s.Deserialize(fs);
                    fs.Close();
                    retval.FileName = infoFile;
                }
                else
                {
                    retval = new SchemaInfo();
                    retval.FileName = infoFile;
                }
                return retval;
            }
            catch
            {
                retval = new SchemaInfo();
                retval.FileName = infoFile;
                return retval;
            }
        }

        public String Save(String modelFileName)
        {
            // The path is recomputed from the model name, so FileName always reflects the last
            // save target.
            FileName = modelFileName + ".schemaInfo";

            try
            {
                // The attributes returned here are passed back to SetAttributes once the stream is
                // closed.
                System.IO.FileAttributes? originalAttributes = DradeTec.IOExtensions.MakeFileWriteable(FileName);
                System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(typeof(SchemaInfo));
                // FileMode.Create replaces any existing content, so the file holds exactly this
                // instance.
                System.IO.FileStream fs = new System.IO.FileStream(FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                s.Serialize(fs, this);
                fs.Flush();
                fs.Close();
                DradeTec.IOExtensions.SetAttributes(FileName, originalAttributes);
                return FileName;
            }
            catch
            {
                // Any failure is shown in a message box and reported to the caller as null.
                System.Windows.Forms.MessageBox.Show("Saving schema-info for schema-less mode failed.", AddinSettings.Settings.AppName);
                return null;
            }
        }

        /// <summary>
        /// All errors, including a missing file, are swallowed, so deleting is best effort.
        /// </summary>
        public static void Delete(String modelFileName)
        {
            String infoFile = modelFileName + ".schemaInfo";
            try
            {
                IOExtensions.MakeFileWriteable(infoFile);
                System.IO.File.Delete(infoFile);
            }
            catch
            { }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string FileName { get; set; }

        [System.Xml.Serialization.XmlArray("Tables")]
        [System.Xml.Serialization.XmlArrayItem("Table")]
        public List<DBObjectSchema> Tables { get; set; }

        [System.Xml.Serialization.XmlArray("Procedures")]
        [System.Xml.Serialization.XmlArrayItem("Procedure")]
        public List<DBObjectSchema> Procedures { get; set; }

    }

    /// <summary>
    /// Describes one stripped object: Name is the unqualified database name, Member the code-side
    /// member or method name, and Schema the removed schema.
    /// </summary>
    public class DBObjectSchema
    {
        [System.Xml.Serialization.XmlAttribute]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string Member { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string Schema { get; set; }
    }
}
