/*
 * Loads a LINQ to SQL .dbml file as XML and lists each top-level Table element's entity type name
 * next to its table name, taking the file path from an EnvDTE document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DradeTec
{
    class DBMLFile
    {
        internal static XmlDocument LoadDBMLFile(String fileName, out XmlNamespaceManager nsm)
        {
            XmlDocument dbmlFile = new XmlDocument();
            dbmlFile.Load(fileName);
            
            nsm = new XmlNamespaceManager(dbmlFile.NameTable);
            // Registers the dbml prefix for the DBML namespace; every prefixed XPath query on this
            // document depends on it to resolve.
            nsm.AddNamespace("dbml", "http://schemas.microsoft.com/linqtosql/dbml/2007");

            return dbmlFile;
        }


        internal static String[] GetEntitiesAndTables(EnvDTE.Document document)
        {
            String fileName = document.FullName;
            XmlNamespaceManager nsm = null;
            XmlDocument dbmlFile = LoadDBMLFile(fileName, out nsm);

            List<String> retval = new List<string>();

            string tableName;
            string entityName;
            foreach (XmlElement tableElement in dbmlFile.DocumentElement.SelectNodes("dbml:Table", nsm))
            {
                tableName = tableElement.GetAttribute("Name");
                entityName = ((XmlElement)tableElement.SelectSingleNode("dbml:Type", nsm)).GetAttribute("Name");
                // Each entry reads "entity : table", taking the Name of the table's first Type
                // child.
                retval.Add(entityName + " : " + tableName);
            }
            return retval.ToArray();
        }
    }
}
