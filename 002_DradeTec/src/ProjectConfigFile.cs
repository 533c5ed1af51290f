/*
 * Finds the app.config or web.config for a Visual Studio project and reads or writes named
 * connection strings in it. The constructor searches the current project's item tree first, then
 * other projects in the solution, and resolves the file path, briefly opening the file if it is
 * not already open. GetConnectionString reads the file from disk. SetConnectionString saves
 * pending editor changes, edits the connectionStrings section, closes the editor, writes the file
 * and reopens it. Failures are swallowed; with no file found, reads return null and writes do
 * nothing.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml;
using EnvDTE;
using EnvDTE80;

namespace DradeTec
{
    internal class ProjectConfigFile
    {
        /// <summary>
        /// Null when no config file was found; both connection-string methods then do nothing.
        /// </summary>
        private ProjectItem _configFile = null;
        /// <summary>
        /// Stays null if resolving the path throws.
        /// </summary>
        private string _configFileName = null;

        public ProjectConfigFile(DTE2 applicationObject, EnvDTE.Project currentProject)
        {
            _configFile = GetConfigFile(currentProject.ProjectItems);
            if (_configFile == null)
            {
                // Other projects are searched in the order the solution lists them, and the first
                // one with a config file wins.
                foreach (EnvDTE.Project project in ((EnvDTE._Solution)applicationObject.Solution).Projects)
                {
                    if (project != currentProject)
                    {
                        _configFile = GetConfigFile(project.ProjectItems);
                        if (_configFile != null)
                            break;
                    }
                }
            }

            if (_configFile != null)
            {
                try
                {
                    // The path is taken from the item's Document, so an unopened file is opened
                    // just long enough to read it and then closed without saving.
                    if (_configFile.Document == null)
                    {
                        Window configWindow = _configFile.Open(EnvDTE.Constants.vsViewKindPrimary);
                        _configFileName = _configFile.Document.FullName;
                        configWindow.Close(vsSaveChanges.vsSaveChangesNo);
                    }
                    else
                    {
                        _configFileName = _configFile.Document.FullName;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Depth-first: an item is checked, then its children, before its next sibling. Names are
        /// compared lowercased, and any exception returns null for that whole subtree.
        /// </summary>
        private ProjectItem GetConfigFile(ProjectItems projectItems)
        {
            try
            {
                ProjectItem retVal = null;
                if (projectItems != null)
                {
                    foreach (ProjectItem item in projectItems)
                    {
                        if (item != null)
                        {
                            // Only physical files qualify, but every item's children are still
                            // searched.
                            if (item.Name != null && item.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFile)
                            {
                                if (item.Name.ToLower() == "app.config" || item.Name.ToLower() == "web.config")
                                {
                                    retVal = item;
                                    break;
                                }
                            }

                            ProjectItem child = GetConfigFile(item.ProjectItems);
                            if (child != null)
                            {
                                retVal = child;
                                break;
                            }
                        }
                    }
                }
                return retVal;
            }
            catch
            {
                return null;
            }
        }

        public string GetConnectionString(string connectionName)
        {
            string str = null;
            try
            {
                if (_configFile != null)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(_configFileName);

                    // No add element with exactly this name means a null result.
                    XmlElement xEl = xmlDoc.DocumentElement.SelectSingleNode("connectionStrings/add[@name='" + connectionName + "']") as XmlElement;
                    if (xEl != null)
                    {
                        str = xEl.GetAttribute("connectionString");
                        // Entity Framework strings embed the provider string, and only that part
                        // is returned. Example: 'metadata=m;provider connection string="Data
                        // Source=x"' skips the marker plus one character (the opening quote), then
                        // drops the trailing quote, leaving 'Data Source=x'.
                        if (str.ToLower().Contains("provider connection string="))
                        {
                            str = str.Substring(str.ToLower().IndexOf("provider connection string=") + "provider connection string=".Length + 1);
                            if (str.EndsWith("\""))
                            {
                                str = str.Substring(0, str.Length - 1);
                            }
                        }
                    }
                }
            }
            catch
            {
                //do nothing
            }

            return str;
        }

        internal void SetConnectionString(string connectionName, string connectString, string providerName)
        {
            try
            {
                if (_configFile != null)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    // Unsaved edits in an open editor are written to disk first so that the
                    // document loaded below includes them.
                    if (_configFile.Document != null && !_configFile.Saved)
                    {
                        _configFile.Document.Save("");
                    }
                    xmlDoc.Load(_configFileName);

                    // A missing connectionStrings section is appended at the end of the root.
                    XmlElement connectionStrings = xmlDoc.DocumentElement.SelectSingleNode("connectionStrings") as XmlElement;
                    if (connectionStrings == null)
                    {
                        connectionStrings = xmlDoc.CreateElement("connectionStrings");
                        xmlDoc.DocumentElement.AppendChild(connectionStrings);
                    }

                    XmlElement xEl = connectionStrings.SelectSingleNode("add[@name='" + connectionName + "']") as XmlElement;
                    // providerName is set only on a new entry; an existing entry keeps its
                    // provider.
                    if (xEl == null)
                    {
                        xEl = xmlDoc.CreateElement("add");
                        connectionStrings.AppendChild(xEl);
                        xEl.SetAttribute("name", connectionName);
                        xEl.SetAttribute("providerName", providerName);
                    }

                    // When the value is unchanged, nothing is written and the editor is left
                    // alone.
                    if (xEl.GetAttribute("connectionString") != connectString)
                    {
                        xEl.SetAttribute("connectionString", connectString);

                        bool reopenConfigFile = false;
                        if (_configFile.Document != null)
                        {
                            // The open editor is closed before writing; unsaved changes are saved
                            // first.
                            _configFile.Document.Close(_configFile.Saved ? vsSaveChanges.vsSaveChangesNo : vsSaveChanges.vsSaveChangesYes);
                            reopenConfigFile = true;
                        }

                        // Any read-only attribute is cleared for the save, and the previous
                        // attributes are restored afterwards.
                        System.IO.FileAttributes? attribs = IOExtensions.MakeFileWriteable(_configFileName);
                        xmlDoc.Save(_configFileName);
                        IOExtensions.SetAttributes(_configFileName, attribs);
                        if (reopenConfigFile)
                        {
                            // Reopened only if it was open before.
                            _configFile.Open(EnvDTE.Constants.vsViewKindPrimary);
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
