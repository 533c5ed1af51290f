/*
 * Checks that the active editor document is a Linq-to-SQL DBML file. ShowExplorer then works out
 * the file's connection string and validates it against the database through DBTools. Unsaved
 * edits are saved first, so the XML read from disk matches the editor. DBMLFile loads the DBML
 * with a prefix-bound namespace manager and can list each table with its entity type. Errors
 * inside ShowExplorer are reported in a message box rather than thrown.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using EnvDTE80;
using EnvDTE;
using System.Collections.Generic;
using System.Linq;

namespace IxroTro
{
  static class DBMLExplorer
  {

    public static void ShowExplorer(DTE2 applicationObject, Document document)
    {
      try
      {
        // The extension check ignores case, so ".DBML" is accepted too.
        if (!document.FullName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
        {
          MessageBox.Show("The active document is not a Linq-to-SQL class designer." + "\r\n", AddinSettings.Settings.AppName);
          return;
        }

        string dbmlFileName = document.FullName;
        var projItem = document.ProjectItem;
        var projFile = VSProject.GetProjectPath(projItem);

        if (!document.ReadOnly && !document.Saved)
        {
          // Read-only or already saved documents are left alone.
          document.Save(dbmlFileName);
        }

        XmlNamespaceManager nsm = null;
        XmlDocument dbmlDoc = DBMLFile.LoadDBMLFile(dbmlFileName, out nsm);

        string connectString = null;
        DBServerVersion serverVersion = DBServerVersion.Unknown;
        XmlElement connectionNode = dbmlDoc.DocumentElement.SelectSingleNode("dbml:Connection", nsm) as XmlElement;

        // There are three sources for the connection string. With no Connection element, a
        // placeholder local string is used. With Mode="AppSettings", the value is looked up in the
        // project config. Otherwise the inline ConnectionString attribute is used.
        if (connectionNode == null)
        {
          connectString = "Data Source=(local);Initial Catalog=[database];Integrated Security=true;";
        }
        else if (connectionNode.GetAttribute("Mode") == "AppSettings")
        {
          //check for appsettings string
          string settingsPropertyName = connectionNode.GetAttribute("SettingsObjectName") + "." + connectionNode.GetAttribute("SettingsPropertyName");
          // The lookup key joins the two attributes with a dot. For example, SettingsObjectName
          // "Settings" and SettingsPropertyName "MyConn" give "Settings.MyConn".
          ProjectConfigFile pcf = new ProjectConfigFile(applicationObject, projItem.ContainingProject);

          //try using the app.config/web.config
          connectString = pcf.GetConnectionString(settingsPropertyName);
        }
        else
        {
          connectString = connectionNode.GetAttribute("ConnectionString");
        }

        bool configHadWindowsAuth;
        string originalConnect;
        // connectString is passed by ref and may be rewritten. originalConnect and
        // configHadWindowsAuth report what the config held before validation.
        if (!DBTools.ValidateConnectString(ref connectString, out originalConnect, out configHadWindowsAuth,
                                          out serverVersion, projFile, applicationObject))
        {
          MessageBox.Show("Unable to connect to the database." + "\r\n", AddinSettings.Settings.AppName);
          return;
        }

        if (configHadWindowsAuth)
        {
          // This only applies when the DBML actually has a Connection element; the placeholder
          // case has nothing to update.
          if (connectionNode != null)
            //update the dbml file if we replaced the username/password with 'Integrated Security=true'
            connectionNode.SetAttribute("ConnectionString", originalConnect);
        }
      }
      catch (Exception ex)
      {
        // ex.ToString() includes the exception type and stack trace, not just the message.
        MessageBox.Show("Initializing DBML Explorer failed due to exception: " + ex.ToString() + "\r\n", AddinSettings.Settings.AppName);
      }
    }
  }


  internal class DBMLFile
  {
    public DBMLFile()
    {
    }

    /// <summary>
    /// Returns the parsed DBML, or a new minimal Database root if the file is not well-formed XML.
    /// Only XmlException is handled here; other I/O errors reach the caller.
    /// </summary>
    internal static XmlDocument LoadDBMLFile(string fileName, out XmlNamespaceManager nsm)
    {
      XmlDocument dom = new XmlDocument();

      try
      {
        dom.Load(fileName);
      }
      catch (XmlException)
      {
        string name = Path.GetFileName(fileName);
        if (name.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
        {
          // Strips the 5-character ".dbml" extension. For example, "My Data-Model.v2.dbml" becomes
          // "My Data-Model.v2", and the Replace calls below turn it into "MyDataModelv2" with
          // Class "MyDataModelv2DataContext".
          name = name.Substring(0, name.Length - 5);
        }
        name = name.Replace(".", "").Replace(" ", "").Replace("-", "");

        XmlElement database = dom.CreateElement("Database", "http://schemas.microsoft.com/linqtosql/dbml/2007");
          database.SetAttribute("Name", name);
          database.SetAttribute("Class", name + "DataContext");
          dom.AppendChild(database);
      }

      // DBML elements sit in a default namespace, so XPath queries need a bound prefix. Every
      // query in this file uses "dbml:".
      nsm = new XmlNamespaceManager(dom.NameTable);
      nsm.AddNamespace("dbml", "http://schemas.microsoft.com/linqtosql/dbml/2007");
      return dom;
    }

    internal static string[] GetEntitiesAndTables(Document document)
    {
      var fileName = document.FullName;

      XmlNamespaceManager nsm = null;
      var dom = LoadDBMLFile(fileName, out nsm);
      var entries = new List<string>();

      string tableName;
      string entityName;
      // Each Table is expected to have a Type child. Entries read "entity : table", for example
      // "Customer : dbo.Customers".
      foreach (XmlElement table in dom.DocumentElement.SelectNodes("dbml:Table", nsm))
      {
        tableName = table.GetAttribute("Name");
        entityName = ((XmlElement)table.SelectSingleNode("dbml:Type", nsm)).GetAttribute("Name");
        entries.Add(entityName + " : " + tableName);
      }

      return entries.ToArray();

    }
  }

}
