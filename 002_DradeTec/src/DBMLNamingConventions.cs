/*
 * Renames the entity sets, entity types, column members, association names and function methods of
 * a Linq-to-SQL DBML file, following naming preferences the user confirms in a dialog.
 * RenameEntities saves the open document, loads the DBML XML and the optional .layout designer
 * file, and closes the document before it edits the XML directly. Tables are handled one at a time
 * in a fixed order: the entity set Member, then the Type name, then the columns, then the
 * association names. Each rename is carried into the association attributes and layout monikers
 * that refer to the old name. Afterwards, missing ThisKey and OtherKey values are filled from
 * primary keys, functions are renamed, both files are written back, and the file is reopened so
 * its code can be generated again.
 */
using System;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using VSLangProj;
using BrinoTia;

namespace DradeTec
{
    internal static class DBMLNamingConventions
    {
        #region DBML Entity/member naming

        /// <summary>
        /// Returns early without changes if the document is not a .dbml file or is read-only; any
        /// exception in the body is written to the Output pane instead of being thrown to the
        /// caller.
        /// </summary>
        public static void RenameEntities(DTE2 applicationObject, Document document)
        {

            OutputWindowPane output = null;
            // The pane name includes _renameCount so each run gets its own pane; the counter is
            // incremented only after the pane is created.
            output = applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("Garbelio DBML Tools Renaming #" + _renameCount.ToString());
            applicationObject.Windows.Item(Constants.vsWindowKindOutput).Activate();
            output.Activate();
            _renameCount++;
            try
            {
                if (!document.FullName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
                {
                    output.OutputString("The active document is not a Linq-to-SQL DBML document.\r\n");
                    return;
                }

                if (document.ReadOnly)
                {
                    output.OutputString("The active document is readonly.\r\n");
                    return;
                }

                string fileName = document.FullName;
                ProjectItem projectItem = document.ProjectItem;

                // Unsaved editor changes are written first, so the XML loaded from disk matches
                // what the user sees.
                if (!document.Saved)
                {
                    document.Save(fileName);
                }

                XmlNamespaceManager xmlNSMgr;
                XmlDocument doc = DBMLFile.LoadDBMLFile(fileName, out xmlNSMgr);

                // The DataContext class name is the first segment of every moniker path in the
                // layout file, as in /Class/Type.
                string datacontextClass = doc.DocumentElement.SelectSingleNode("@Class").InnerText;

                XmlDocument layout = null;

                // A missing or unreadable layout file does not stop the run; layout stays null and
                // every later layout update is skipped.
                try
                {
                    layout = new XmlDocument();
                    layout.Load(fileName + ".layout");
                }
                catch (Exception)
                {
                    output.OutputString("Layout file not found.\r\n");
                    layout = null;
                }


                // Preferences are looked up by DBML file name, and the dialog edits this same
                // object, so prefs holds the user's choices after OK.
                NamePreferences prefs = NamePreferences.GetPreferences(fileName);
                NamingPreferences dlg = new NamingPreferences();
                dlg.NamePreferences = prefs;
                dlg.DBMLFile = doc;
                dlg.NameSpaceManager = xmlNSMgr;
                
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // The external tool name is a static on NameTools; the finally block resets it
                    // to null so it does not carry over into later runs.
                    if (prefs.UseExternalNameTool)
                        NameTools.ExternalNameToolName = prefs.ExternalNameTool;

                    // The document is closed, and saved if dirty, before the XML file is changed
                    // on disk, so the editor cannot write over those changes; it is reopened at
                    // the end.
                    document.Close(document.Saved ? vsSaveChanges.vsSaveChangesNo : vsSaveChanges.vsSaveChangesYes);
                     output.OutputString("Processing Linq-to-SQL classes and members\r\n");
                    output.Activate();

                    // LicenseLevel caps how many tables are processed. If the license or
                    // strong-name check fails, the license window is shown once; if the license is
                    // still invalid the level becomes 0, so the loop stops at the first table.
                    License license = License.GetLicense();
                    int LicenseLevel = license.LicenseLevel;
                    if ((!license.IsValid()) || (!StrongName.VerifyStrongName()))
                    {
                        LicenseWindow licence = new LicenseWindow();
                        licence.ShowDialog();
                        license = License.GetLicense();
                        if (!license.IsValid())
                        {
                            output.OutputString("Your license for the Garbelio DBML Tools has expired, or has not been activated. Please visit http://dbmltools.example/ to update your license.\r\n\r\n");
                            LicenseLevel = 0;
                        }
                        else
                        {
                            LicenseLevel = license.LicenseLevel;
                        }

                    }

                    // i counts tables from one, so with LicenseLevel 5 tables 1 to 5 are processed
                    // and the loop breaks on the sixth.
                    int i = 0;
                    foreach (XmlElement table in doc.DocumentElement.SelectNodes("dbml:Table", xmlNSMgr))
                    {
                        i++;
                        string tableName = (table.SelectSingleNode("@Name")).InnerText;

                        string tableSchema = "";
                        string dataContext = "";
                        // The second out value, dataContext, is used in messages and as the prefix
                        // that is stripped from column names further down.
                        NameTools.UnQualifyTableName(tableName, out tableSchema, out dataContext);

                        if (i > LicenseLevel)
                        {
                            output.OutputString("Your current license allows a maximum of " + LicenseLevel.ToString() + " tables per DBML file to be processed by this add-in. Stopped processing at table " + dataContext + "\r\n");
                            output.OutputString("Please visit http://dbmltools.example/ for details on the licensing options.\r\n");
                            break;
                        }
                        string memberName = table.GetAttribute("Member");

                        string newName = null;

                        // With NameBase CurrentName the existing Member is reformatted; otherwise
                        // the name is rebuilt from the database table name.
                        if (prefs.NameBase == NameBaseEnum.CurrentName)
                        {
                            newName = NameTools.MemberName(memberName, prefs.EntitySetPrefs, null, NameContextEnum.Entity);

                        }
                        else
                        {
                            newName = NameTools.MemberName(NameTools.PrettifyTableName(table.GetAttribute("Name"), prefs.EntitySetPrefs.FullyQualifiedName), prefs.EntitySetPrefs, null, NameContextEnum.Entity);
                        }

                        if (newName != memberName)
                        {
                            string newNameTemp = newName;
                            int j = 1;

                            // Appends 1, 2 and so on until no other table uses that Member; if
                            // Customers is taken elsewhere this gives Customers1, then Customers2.
                            while (doc.SelectSingleNode("//dbml:Table[@Name!='" + tableName + "'][@Member='" + newNameTemp + "']", xmlNSMgr) != null)
                            {
                                newNameTemp = newName + j.ToString();
                                j++;
                            }
                            newName = newNameTemp;

                            table.SetAttribute("Member", newName);
                            output.OutputString("Member " + memberName + " renamed to " + newName + " (table " + dataContext + ")\r\n");

                            // now fix the associations
                            XmlElement el = doc.DocumentElement;
                            // Associations whose Member or Name equals the old entity set name are
                            // pointed at the new one.
                            foreach (XmlElement association in el.SelectNodes("//dbml:Association[@Member='" + memberName + "' or @Name='" + memberName + "']", xmlNSMgr))
                            {
                                association.SetAttribute("Member", newName);
                            }
                        }


                        // typeNode is the Name attribute of the Type element; setting its
                        // InnerText renames the entity class in place.
                        XmlAttribute typeNode = (XmlAttribute)table.SelectSingleNode("dbml:Type/@Name", xmlNSMgr);

                        string typeName = typeNode.InnerText;

                        newName = null;

                        if (prefs.NameBase == NameBaseEnum.CurrentName)
                        {
                            newName = NameTools.MemberName((typeNode.InnerText), prefs.EntityTypePrefs, NameContextEnum.EntityType);
                        }
                        else
                        {
                            newName = NameTools.MemberName(NameTools.PrettifyTableName(table.GetAttribute("Name"), prefs.EntitySetPrefs.FullyQualifiedName), prefs.EntityTypePrefs, NameContextEnum.EntityType);
                        }

                        if (newName != typeName)
                        {
                            string newNameTemp = newName;
                            int j = 1;

                            // Type names must be unique across tables, so a clash gets the same
                            // numeric suffix as entity sets.
                            while (doc.SelectSingleNode("//dbml:Table[@Name!='" + tableName + "']/dbml:Type[@Name='" + newNameTemp + "']", xmlNSMgr) != null)
                            {
                                newNameTemp = newName + j.ToString();
                                j++;
                            }
                            newName = newNameTemp;


                            // first, update the type name of the dbml:Type element)

                            typeNode.InnerText = newName;
                            output.OutputString("Type " + typeName + " renamed to " + newName + "\r\n");

                            //
                            // update all association elements that reference the entity type
                            // also in case the datacontext class is included in the dbml
                            //
                            foreach (XmlAttribute association in doc.DocumentElement.SelectNodes("//dbml:Association/@Type[.='" + typeName + "']", xmlNSMgr))
                            {
                                association.InnerText = newName;

                            }

                            // also update the Member attributes of association elements that reference the table
                            XmlElement el = doc.DocumentElement;
                            foreach (XmlElement association in el.SelectNodes("//dbml:Association[@Member='" + typeName + "' or @Name='" + typeName + "']", xmlNSMgr))
                            {
                                association.SetAttribute("Member", newName);
                            }

                            // update designer layout as well

                            if (layout != null)
                            {
                                // Class shapes in the layout are matched by the exact moniker
                                // /DataContextClass/TypeName.
                                foreach (XmlAttribute item in layout.SelectNodes("//DataClassMoniker/@Name[.='/" + datacontextClass + "/" + typeName + "']"))
                                {
                                    item.InnerText = "/" + datacontextClass + "/" + newName;
                                }
                            }
                            if (layout != null)
                            {
                                foreach (XmlAttribute item in layout.SelectNodes("//AssociationMoniker/@Name[contains(.,'/" + datacontextClass + "/" + typeName + "')]"))
                                {
                                    // Only whole path segments /Old/ are replaced, so a type whose
                                    // name merely starts with the old name keeps its monikers.
                                    item.InnerText = item.InnerText.Replace("/" + typeName + "/", "/" + newName + "/");
                                }
                            }
                        }


                        foreach (XmlElement col in table.SelectNodes("dbml:Type/dbml:Column", xmlNSMgr))
                        {
                            // oldmemberName is the effective property name: the Member attribute,
                            // or the column Name when Member is absent.
                            string oldmemberName = col.GetAttribute("Member");
                            string name = col.GetAttribute("Name");
                            if (string.IsNullOrEmpty(oldmemberName))
                                oldmemberName = name;

                            // member keeps the raw attribute, possibly empty, so the later check
                            // can tell an explicit Member from a defaulted one.
                            string member = col.GetAttribute("Member");

                            bool db_generated = col.GetAttribute("IsDbGenerated").Equals("true", StringComparison.InvariantCultureIgnoreCase);
                            bool primarykey = col.GetAttribute("IsPrimaryKey").Equals("true", StringComparison.InvariantCultureIgnoreCase);

                            string newPropertyName = null;

                            if (prefs.NameBase == NameBaseEnum.CurrentName)
                            {
                                newPropertyName = oldmemberName;
                            }
                            else
                            {
                                newPropertyName = NameTools.PrettifyTableName((name), true);
                            }

                            string datatype = col.GetAttribute("Type");
                            string dbtype = col.GetAttribute("DbType");

                            // A column name that starts with the table name is shortened unless
                            // the preference keeps it. For example, table Order with column
                            // OrderDate gives Date, but only if no column already uses Date. A
                            // column named exactly like the table gets _value appended, giving
                            // Order_value.
                            if (newPropertyName.StartsWith(dataContext) && newPropertyName != dataContext && !prefs.PropertyPrefs.PreserveLeadingParentName)
                            {
                                if (table.SelectSingleNode("dbml:Type/dbml:Column[@Member='" + newPropertyName.Substring(dataContext.Length) + "' or (not(@Member) and @Name='" + newPropertyName.Substring(dataContext.Length) + "')]", xmlNSMgr) == null)
                                {
                                    // truncate the leading parent name
                                    newPropertyName = newPropertyName.Substring(dataContext.Length);
                                }
                            }
                            else if (newPropertyName == dataContext)
                            {
                                newPropertyName = newPropertyName + "_value";
                            }

                            // A rename is allowed unless the column is a database-generated
                            // primary key; the preference flag, or an integer type whose DbType
                            // contains identity, allows it anyway. Otherwise the else branch keeps
                            // the column name and only reports the name that would have been used.
                            if ((!db_generated || !primarykey || prefs.Disable381883 || ((datatype == "System.Int32" || datatype == "System.Int16" || datatype == "System.Int64" || datatype == "System.Byte") && dbtype.ToLower().Contains("identity")))
                            ) // 381883 fix
                            {
                                newPropertyName = NameTools.MemberName(newPropertyName, prefs.PropertyPrefs, newName, NameContextEnum.Property);

                                string newPropertyNameTemp = newPropertyName;
                                int j = 1;

                                // Member names must be unique within this table's columns; a clash
                                // gets a numeric suffix.
                                while (table.SelectSingleNode("dbml:Type/dbml:Column[@Name!='" + name + "'][@Member='" + newPropertyNameTemp + "']", xmlNSMgr) != null)
                                {
                                    newPropertyNameTemp = newPropertyName + j.ToString();
                                    j++;
                                }
                                newPropertyName = newPropertyNameTemp;
                            }
                            else
                            {
                                // MS connect
                                string memberNewname = NameTools.MemberName(newPropertyName, prefs.PropertyPrefs, newName, NameContextEnum.Property);
                                newPropertyName = oldmemberName;

                                if (memberNewname != newPropertyName)
                                {
                                    output.OutputString("Due to a bug in Linq-to-SQL (MSFT Connect #381883) " + dataContext + "." + oldmemberName + " must use the database column name as the class member property name instead of: " + memberNewname + ".\r\n    See http://connect.microsoft.com/VisualStudio/feedback/ViewFeedback.aspx?FeedbackID=381883\r\n");
                                }
                            }


                            // Written only when the new name differs from both the effective and
                            // the raw Member, so a column already carrying the new name is neither
                            // rewritten nor reported.
                            if (newPropertyName != oldmemberName && member != newPropertyName)
                            {
                                col.SetAttribute("Member", newPropertyName);

                                output.OutputString("Column " + dataContext + "." + oldmemberName + " assigned member name " + newPropertyName + "\r\n");

                                // update fkey references if need be
                                foreach (XmlAttribute thiskey in table.SelectNodes("dbml:Type/dbml:Association/@ThisKey[contains(.,'" + oldmemberName + "')]", xmlNSMgr))
                                {
                                    // ThisKey holds comma-separated member names, and the
                                    // contains() filter also matches partial names, so items are
                                    // compared exactly. For example, Id,CustomerId with Id renamed
                                    // to OrderId gives OrderId,CustomerId.
                                    string[] items = thiskey.InnerText.Split(",".ToCharArray());
                                    for (int i2 = 0; i2 < items.Length; i2++)
                                    {
                                        if (items[i2] == oldmemberName)
                                            items[i2] = newPropertyName;
                                    }

                                    thiskey.InnerText = string.Join(",", items);
                                }

                                // OtherKey values on associations anywhere that point at this
                                // entity type name these same columns, so they are rewritten the
                                // same way, using the type's current name.
                                foreach (XmlAttribute otherkey in doc.SelectNodes("//dbml:Association[@Type='" + table.SelectSingleNode("dbml:Type/@Name", xmlNSMgr).InnerText + "']/@OtherKey[contains(.,'" + oldmemberName + "')]", xmlNSMgr))
                                {
                                    string[] items = otherkey.InnerText.Split(",".ToCharArray());
                                    for (int i2 = 0; i2 < items.Length; i2++)
                                    {
                                        if (items[i2] == oldmemberName)
                                            items[i2] = newPropertyName;
                                    }

                                    otherkey.InnerText = string.Join(",", items);
                                }

                            }
                        }

                        foreach (XmlAttribute association in table.SelectNodes("dbml:Type/dbml:Association/@Name", xmlNSMgr))
                        {
                            // An association that is not One is checked against its counterpart
                            // (same type, ThisKey equal to this OtherKey) and takes that side's
                            // cardinality; single associations then take the type preferences and
                            // others the set preferences.
                            bool cOne  = association.OwnerElement.GetAttribute("Cardinality").Equals("One", StringComparison.InvariantCultureIgnoreCase);

                            if (!cOne)
                            {
                                XmlElement member = association.OwnerElement;
                                string memberTypeName = member.GetAttribute("Type");
                                string memberOtherKey = member.GetAttribute("OtherKey");

                                if (!string.IsNullOrEmpty(memberTypeName) && !string.IsNullOrEmpty(memberOtherKey))
                                {
                                    // Finds the counterpart association in the referenced type
                                    // whose ThisKey equals this association's OtherKey.
                                    XmlElement memberClass = (XmlElement)doc.DocumentElement.SelectSingleNode("dbml:Table/dbml:Type[@Name='" + memberTypeName + "']//dbml:Association[@ThisKey='" + memberOtherKey + "']", xmlNSMgr);
                                    if (memberClass != null)
                                    {
                                        cOne = memberClass.GetAttribute("Cardinality").Equals("One", StringComparison.InvariantCultureIgnoreCase);
                                    }
                                }
                            }

                            string asocName = association.InnerText;
                            // Single-valued associations take the entity type preferences and
                            // collections take the entity set preferences.
                            string newAssociationName = NameTools.MemberName(asocName, cOne ? prefs.EntityTypePrefs : prefs.EntitySetPrefs, NameContextEnum.AssociationFromDBML);
                            association.InnerText = newAssociationName;

                            if (layout != null)
                            {
                                // newName still holds the entity type's current name, whether or
                                // not it was renamed, and layout monikers are keyed on it.
                                foreach (XmlAttribute item in layout.SelectNodes("//AssociationMoniker/@Name[.='/" + datacontextClass + "/" + newName + "/" + asocName + "']"))
                                {
                                    item.InnerText = "/" + datacontextClass + "/" + newName + "/" + newAssociationName;
                                }
                            }
                        }
                    }

                    // set 'this keys' for associations

                    foreach (XmlElement association in doc.SelectNodes("//dbml:Association[not(@IsForeignKey) or @IsForeignKey='false'][not(@ThisKey)]", xmlNSMgr))
                    {
                        // Non-foreign-key associations without ThisKey get the parent type's
                        // primary key members joined by commas. A key column without Member falls
                        // back to Name through the catch; for example, Id and Code give Id,Code.
                        string keys = "";
                        foreach (XmlElement primkey in association.ParentNode.SelectNodes("dbml:Column[@IsPrimaryKey='true']", xmlNSMgr))
                        {
                            try
                            {
                                keys = keys + ((XmlAttribute)primkey.SelectSingleNode("@Member")).InnerText + ",";
                            }
                            catch
                            {
                                keys = keys + ((XmlAttribute)primkey.SelectSingleNode("@Name")).InnerText + ",";
                            }
                        }
                        // Drops the trailing comma.
                        keys = keys.Substring(0, keys.Length - 1);
                        association.SetAttribute("ThisKey", keys);
                    }

                    // Foreign-key associations without OtherKey get the primary keys of the type
                    // they reference, built the same way.
                    foreach (XmlElement association in doc.SelectNodes("//dbml:Association[@IsForeignKey='true'][not(@OtherKey)]", xmlNSMgr))
                    {
                        string otherType = ((XmlAttribute)(association.SelectSingleNode("@Type"))).InnerText;
                        string keys = "";
                        foreach (XmlElement primkey in doc.SelectNodes("//dbml:Type[@Name='" + otherType + "']/dbml:Column[@IsPrimaryKey='true']", xmlNSMgr))
                        {
                            try
                            {
                                keys = keys + ((XmlAttribute)primkey.SelectSingleNode("@Member")).InnerText + ",";
                            }
                            catch
                            {
                                keys = keys + ((XmlAttribute)primkey.SelectSingleNode("@Name")).InnerText + ",";
                            }
                        }
                        keys = keys.Substring(0, keys.Length - 1);
                        association.SetAttribute("OtherKey", keys);
                    }



                    foreach (XmlElement function in doc.SelectNodes("//dbml:Function", xmlNSMgr))
                    {
                        string functionName = function.GetAttribute("Name");
                        string functionMethodName = function.GetAttribute("Method");
                        // Functions are renamed only when names are rebuilt from database objects;
                        // with CurrentName their Method attributes stay as they are.
                        if (prefs.NameBase == NameBaseEnum.DBObject)
                        {
                            string newName = NameTools.MemberName(NameTools.PrettifyTableName(functionName, prefs.ProcedurePrefs.FullyQualifiedName), prefs.ProcedurePrefs, NameContextEnum.Method);

                            if (newName != functionMethodName)
                            {
                                string newNameTemp = newName;
                                int j = 1;

                                // Any function that already uses the name forces a suffix, so
                                // GetOrders becomes GetOrders1.
                                while (doc.SelectSingleNode("//dbml:Function[@Method='" + newNameTemp + "']", xmlNSMgr) != null)
                                {
                                    newNameTemp = newName + j.ToString();
                                    j++;
                                }
                                newName = newNameTemp;


                                function.SetAttribute("Method", newName);
                                output.OutputString("Renamed procedure/function " + functionMethodName + " to " + newName + "\r\n");
                            }
                        }

                    }

                    // Appends a timestamp comment after the root element.
                    doc.AppendChild(doc.CreateComment("Processed by Garbelio DBML Extensions entity/member name processor on " + DateTime.Now.ToString()));


                    // Preferences are stored with the project item only when the user asked for
                    // it.
                    if (prefs.SavePreferences == true)
                    {
                        prefs.Save(projectItem);
                    }




                    // The DBML and layout files are written before the file is reopened, so the
                    // designer loads the changed versions.
                    doc.Save(fileName);
                    if (layout != null)
                    {
                        layout.Save(fileName + ".layout");
                    }

                    // reopen the file

                    {
                        // Running the custom tool generates the code file again from the saved
                        // DBML; if that throws, saving the reopened document is tried instead, and
                        // the original error is reported only if that fails too.
                        EnvDTE.Window win = VSProject.OpenFile(applicationObject, projectItem, fileName);

                        // re-run the custom tool
                        try
                        {
                            VSLangProj.VSProjectItem vsProjItem = (VSProjectItem)win.ProjectItem.Object;
                            vsProjItem.RunCustomTool();
                        }
                        catch (Exception ex)
                        {
                            // this can fail if the custom tool is not set, so save the document instead and output a warning if that fails too
                            try
                            {
                                win.Document.Save(fileName);
                            }
                            catch
                            {
                                output.OutputString("Code [re]-generation failed. " + ex.Message);
                            }
                        }

                        output.OutputString("Completed updating entity/member names.\r\n");

                    }
                }
            }
            catch (Exception x)
            {
                // Reports the full exception text, including the stack trace.
                output.OutputString("Updating entity/member names failed due to exception: " + x.ToString() + "\r\n");

            }
            finally
            {
                if (output != null)
                {
                    applicationObject.Windows.Item(Constants.vsWindowKindOutput).Activate();
                    output.Activate();
                }
                // Cleared on every exit path, including the early returns above.
                NameTools.ExternalNameToolName = null;
            }
        }


        /// <summary>
        /// Starts at 1 and grows by one with each run, numbering the Output panes.
        /// </summary>
        static int _renameCount = 1;


        #endregion

    }


}
