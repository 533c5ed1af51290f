/*
 * Renames the entity sets, entity types, column properties, association names and procedure
 * methods of a Linq-to-SQL DBML file, following naming preferences the user confirms in a dialog.
 * RenameEntities saves and closes the open document, then edits the DBML XML and its .layout
 * companion in memory. It writes both back, reopens the file and runs the project's custom tool.
 * Each new name is made unique with a numeric suffix, then copied into the association attributes
 * and layout monikers that still use the old name. For this reason each table is handled in the
 * order sets, types, columns, association names, followed by missing association keys and then
 * functions. Messages go to a new Output window pane for each run.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using BrinoTia;
using VSLangProj;

namespace IxroTro
{
    static class DBMLNamingConventions
    {
        /// <summary>
        /// Numbers each run's Output pane so successive runs write to separate panes; the counter
        /// is shared by all calls and only ever increases.
        /// </summary>
        private static int _renameCount = 1;

        public static void RenameEntities(DTE2 applicationObject, Document document)
        {
            // The pane is created before the try block so every outcome below, including the early
            // returns, can be reported in it.
            OutputWindowPane outputPane = applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("Garbelio DBML Tools Renaming #" + _renameCount.ToString());
            applicationObject.Windows.Item(Constants.vsWindowKindOutput).Activate();
            outputPane.Activate();
            _renameCount++;
            try
            {
                // Only .dbml files, compared without regard to case, and writable documents are
                // processed; other documents return after a message.
                if (!document.FullName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
                {
                    outputPane.OutputString("The active document is not a Linq-to-SQL DBML document.\r\n");
                    return;
                }
                if (document.ReadOnly)
                {
                    outputPane.OutputString("The active document is readonly.\r\n");
                    return;
                }

                //load the DBML file
                string DBMLFullPath = document.FullName;
                XmlDocument DBMLDoc;
                XmlNamespaceManager NameSpaceManager;

                ProjectItem projItmDBML = document.ProjectItem;

                // Unsaved editor changes are written first so the file loaded from disk matches
                // what the user sees.
                if (document.Saved == false)
                {
                    document.Save(DBMLFullPath);
                }
                DBMLDoc = DBMLFile.LoadDBMLFile(DBMLFullPath, out NameSpaceManager);
                // The DataContext class name from the root Class attribute; layout monikers are
                // paths that begin with /Class/, so it is needed to find them.
                string oldClassName = DBMLDoc.DocumentElement.SelectSingleNode("@Class").InnerText;
                XmlDocument DBMLLayoutDoc = null;
                // A missing or unreadable layout file is not an error: the layout document stays
                // null, and every layout update below is skipped.
                try
                {
                    DBMLLayoutDoc = new XmlDocument();
                    DBMLLayoutDoc.Load(DBMLFullPath + ".layout");
                }
                catch
                {
                    outputPane.OutputString("Layout file not found.\r\n");
                    DBMLLayoutDoc = null;
                }

                // The preferences object is handed to the dialog and read again afterwards, so
                // after OK it holds the user's choices.
                NamePreferences namePreferences = NamePreferences.GetPreferences(DBMLFullPath);
                NamingPreferences namingForm = new NamingPreferences();
                namingForm.NamePreferences = namePreferences;
                namingForm.DBMLFile = DBMLDoc;
                namingForm.NameSpaceManager = NameSpaceManager;

                // A cancelled dialog returns with the document still open and nothing changed.
                DialogResult dlgResult = namingForm.ShowDialog();
                if (dlgResult != DialogResult.OK)
                    return;
                // The external name tool set here stays in effect for this run only; finally
                // clears it.
                if (namePreferences.UseExternalNameTool)
                    NameTools.ExternalNameToolName = namePreferences.ExternalNameTool;


                // The editor is closed before the file on disk is overwritten below and is
                // reopened from disk at the end; from here on an exception leaves it closed.
                if (document.Saved == false)
                {
                    document.Close(vsSaveChanges.vsSaveChangesYes);
                }
                else
                {
                    document.Close(vsSaveChanges.vsSaveChangesNo);
                }






                outputPane.OutputString("Processing Linq-to-SQL classes and members\r\n");
                outputPane.Activate();
                int tableNo = 0;
                // Tables are handled in document order, so the duplicate checks for a later table
                // already see the new names given to earlier ones.
                foreach (XmlElement tableNode in DBMLDoc.DocumentElement.SelectNodes("dbml:Table", NameSpaceManager))
                {
                    tableNo++;
                    string DBTableName = tableNode.SelectSingleNode("@Name").InnerText;
                    string tableSchema = "";
                    string tableName = "";
                    // The schema-free table name is what property names are compared against when
                    // a leading table name is stripped.
                    NameTools.UnQualifyTableName(DBTableName, out tableSchema, out tableName);

                    string entitySetName = tableNode.GetAttribute("Member");
                    string newEntitySetName = null;
                    // With NameBase CurrentName the existing member name is reworked; otherwise
                    // the name is rebuilt from the database table name.
                    if (namePreferences.NameBase == NameBaseEnum.CurrentName)
                        newEntitySetName = NameTools.MemberName(entitySetName, namePreferences.EntitySetPrefs, null, NameContextEnum.EntitySet);
                    else
                        //use the table name
                        newEntitySetName = NameTools.MemberName(NameTools.PrettifyTableName(tableNode.GetAttribute("Name"), namePreferences.EntitySetPrefs.FullyQualifiedName), namePreferences.EntitySetPrefs, null, NameContextEnum.EntitySet);

                    if (newEntitySetName != entitySetName)
                    {
                        string tempName = newEntitySetName;
                        int dupNo = 1;

                        // Looks for another table already using the candidate set name and tries
                        // suffixes 1, 2 and so on, so a clash on Customers gives Customers1, then
                        // Customers2.
                        while (DBMLDoc.SelectSingleNode("//dbml:Table[@Name!='" + DBTableName + "'][@Member='" + tempName + "']", NameSpaceManager) != null)
                        {
                            //find a new name in the case of duplicates
                            tempName = newEntitySetName + dupNo.ToString();
                            dupNo++;
                        }
                        newEntitySetName = tempName;

                        tableNode.SetAttribute("Member", newEntitySetName);
                        //we don't need to change the layout file for this
                        outputPane.OutputString("Member " + entitySetName + " renamed to " + newEntitySetName + " (table " + tableName + ")\r\n");

                        //rename all associations of the old entity set name to new set name.
                        foreach (XmlElement atnode in (DBMLDoc.DocumentElement.SelectNodes("//dbml:Association[@Member='" + entitySetName + "' or @Name='" + entitySetName + "']", NameSpaceManager)))
                        {
                            // Matches on either Member or Name, but only Member is set to the new
                            // set name.
                            atnode.SetAttribute("Member", newEntitySetName);
                        }
                    }

                    // A Table without a Type child makes the next line throw, which ends the run
                    // through the outer catch before anything is saved.
                    XmlAttribute tableTypeNameAttr = (XmlAttribute)tableNode.SelectSingleNode("dbml:Type/@Name", NameSpaceManager);
                    string oldEntityTypeName = tableTypeNameAttr.InnerText;
                    string newEntityTypeName = null;
                    if (namePreferences.NameBase == NameBaseEnum.CurrentName)
                        newEntityTypeName = NameTools.MemberName(oldEntityTypeName, namePreferences.EntityTypePrefs, NameContextEnum.EntityType);
                    else //use the table name
                        newEntityTypeName = NameTools.MemberName(NameTools.PrettifyTableName(tableNode.GetAttribute("Name"), namePreferences.EntityTypePrefs.FullyQualifiedName), namePreferences.EntityTypePrefs, NameContextEnum.EntityType);

                    if (oldEntityTypeName != newEntityTypeName)
                    {
                        string tempName = newEntityTypeName;
                        int dupNo = 1;
                        // Uniqueness is checked only against the Type names of other tables, so no
                        // two tables end up with the same entity class.
                        while (DBMLDoc.SelectSingleNode("//dbml:Table[@Name!='" + DBTableName + "']/dbml:Type[@Name='" + tempName + "']", NameSpaceManager) != null)
                        {
                            //find a new name in the case of duplicates
                            tempName = newEntityTypeName + dupNo.ToString();
                            dupNo++;
                        }
                        newEntityTypeName = tempName;


                        tableTypeNameAttr.InnerText = newEntityTypeName;
                        outputPane.OutputString("Type " + oldEntityTypeName + " renamed to " + newEntityTypeName + "\r\n");
                        //rename all association types of the old type name to new type name.
                        foreach (XmlAttribute atnode in DBMLDoc.DocumentElement.SelectNodes("//dbml:Association/@Type" + "[.='" + oldEntityTypeName + "']", NameSpaceManager))
                        {
                            // Association Type attributes hold entity type names, so every
                            // reference to the old type is pointed at the new one.
                            atnode.InnerText = newEntityTypeName;
                        }
                        //rename all association members named after the old type name
                        foreach (XmlElement atnode in DBMLDoc.DocumentElement.SelectNodes("//dbml:Association[@Member='" + oldEntityTypeName + "' or @Name='" + oldEntityTypeName + "']", NameSpaceManager))
                        {
                            atnode.SetAttribute("Member", newEntityTypeName);
                        }

                        //rename monikers in layout file, if one exists
                        if (DBMLLayoutDoc != null)
                        {
                            // Class shapes have the moniker /Class/Type and association shapes
                            // contain /Class/Type/ followed by the association, so the type
                            // segment is replaced in both.
                            foreach (XmlAttribute moniker in DBMLLayoutDoc.SelectNodes("//DataClassMoniker/@Name[.='/" + oldClassName + "/" + oldEntityTypeName + "']"))
                            {
                                moniker.InnerText = "/" + oldClassName + "/" + newEntityTypeName;
                            }
                            foreach (XmlAttribute moniker in DBMLLayoutDoc.SelectNodes("//AssociationMoniker/@Name[contains(.,'/" + oldClassName + "/" + oldEntityTypeName + "/')]"))
                            {
                                moniker.InnerText = moniker.InnerText.Replace("/" + oldEntityTypeName + "/", "/" + newEntityTypeName + "/");
                            }
                        }
                    }
                    //rename columns
                    foreach (XmlElement columnNode in tableNode.SelectNodes("dbml:Type/dbml:Column", NameSpaceManager))
                    {
                        // Each column's starting name is its Member, or its database Name when
                        // Member is empty.
                        string oldPropName = columnNode.GetAttribute("Member");
                        string columnName = columnNode.GetAttribute("Name");
                        // An attribute missing from the element reads as an empty string and so
                        // counts as false.
                        bool isDBGenerated = columnNode.GetAttribute("IsDbGenerated").Equals("true", StringComparison.InvariantCultureIgnoreCase);
                        bool isPrimaryKey = columnNode.GetAttribute("IsPrimaryKey").Equals("true", StringComparison.InvariantCultureIgnoreCase);

                        if (string.IsNullOrEmpty(oldPropName))
                            oldPropName = columnName;
                        // Keeps the raw Member, possibly empty, for the changed-name test further
                        // down.
                        string columnMemberName = columnNode.GetAttribute("Member");
                        string newPropName = null;
                        if (namePreferences.NameBase == NameBaseEnum.CurrentName)
                            newPropName = oldPropName;
                        else //use the DatabaseColum Name
                            newPropName = NameTools.PrettifyTableName(columnName, true);

                        //if the column starts with the original table name, cut that away since
                        //it isn't needed in property names 
                        //(IE. DataObject.DataObjectID just becomes DataObject.ID)
                        if (newPropName.StartsWith(tableName) && newPropName != tableName && (!namePreferences.PropertyPrefs.PreserveLeadingParentName))
                        {
                            //only cut the prefix if no other column already uses the shortened name
                            if (tableNode.SelectSingleNode("dbml:Type/dbml:Column[" +
                                "@Member='" + newPropName.Substring(tableName.Length) + "' or " +
                                "(not(@Member) and @Name='" + newPropName.Substring(tableName.Length) + "')" +
                                 "]", NameSpaceManager) == null)
                            {
                                // In table Customer, CustomerName becomes Name only if no column
                                // already has Member Name, or has no Member and Name Name.
                                newPropName = newPropName.Substring(tableName.Length);
                            }
                        }
                        else if (newPropName == tableName)
                        {
                            // A property exactly equal to the table name gets a suffix instead, so
                            // Customer becomes Customer_value.
                            newPropName += "_value";
                        }

                        // The new name is applied unless the column is a database-generated
                        // primary key without an integer identity DbType. In that case the current
                        // member name is kept and a notice is written, unless a preference flag
                        // lifts the rule. An int identity key is renamed normally, while a
                        // uniqueidentifier key filled by a default keeps its name.
                        if ((!isDBGenerated) || (!isPrimaryKey) || (namePreferences.Disable381883) ||
                            ((columnNode.GetAttribute("Type") == "System.Int32" || columnNode.GetAttribute("Type") == "System.Int16" || columnNode.GetAttribute("Type") == "System.Int64" || columnNode.GetAttribute("Type") == "System.Byte") &&
                            (columnNode.GetAttribute("DbType").ToLower().Contains("identity"))))
                        {
                            newPropName = NameTools.MemberName(newPropName, namePreferences.PropertyPrefs, newEntityTypeName, NameContextEnum.Property);

                            //since the new name may already exist in the entity, the column may have to be 
                            // renamed again, appending a dupe number.
                            string tempName = newPropName;
                            int dupNo = 1;
                            // Only columns of this table with a different database Name and an
                            // explicit Member are compared, so the column never clashes with
                            // itself.
                            while (tableNode.SelectSingleNode("dbml:Type/dbml:Column[" +
                                "@Name!='" + columnName + "' and " +
                                "@Member='" + tempName + "'" +
                                "]", NameSpaceManager) != null)
                            {
                                //find a new name in the case of duplicates
                                tempName = newPropName + dupNo.ToString();
                                dupNo++;
                            }
                            newPropName = tempName;
                        }
                        else
                        {
                            //inform dev here when not choosing a given override
                            //if new name wouldn't just be oldPropName
                            string expectedNewPropName = NameTools.MemberName(newPropName, namePreferences.PropertyPrefs, newEntityTypeName, NameContextEnum.Property);
                            newPropName = oldPropName;
                            if (expectedNewPropName != newPropName)
                            {
                                outputPane.OutputString("Due to a bug in Linq-to-SQL (MSFT Connect #381883) " + tableName + "." + oldPropName + 
                                    " must use the database column name as the class member property name instead of: " + expectedNewPropName +
                                    ".\r\n    See http://connect.microsoft.com/VisualStudio/feedback/ViewFeedback.aspx?FeedbackID=381883\r\n");
                            }
                        }
                        // Member is written only when the name differs from both the starting name
                        // and the stored Member. When Member was absent, a result equal to the
                        // database Name leaves the attribute absent.
                        if ((newPropName != oldPropName) && columnMemberName != newPropName)  //property name changed
                        {
                            columnNode.SetAttribute("Member", newPropName);
                            outputPane.OutputString("Column " + tableName + "." + oldPropName + " assigned member name " + newPropName + "\r\n");
                            //update all associations in the same table to use the new property name
                            foreach (XmlAttribute associationThisKey in tableNode.SelectNodes("dbml:Type/dbml:Association/@ThisKey" + "[contains(.,'" + oldPropName + "')]", NameSpaceManager))
                            {
                                // ThisKey is a comma-separated list of property names. contains()
                                // only preselects, and the exact per-part comparison keeps a key
                                // such as OrderID unchanged when ID is renamed.
                                string[] keys = associationThisKey.InnerText.Split(",".ToCharArray());
                                for (int i = 0; i < keys.Length; i++)
                                {
                                    if (keys[i] == oldPropName)
                                    {
                                        keys[i] = newPropName;
                                    }
                                }
                                associationThisKey.InnerText = string.Join(",", keys);
                            }
                            // Associations in any table whose Type is this entity refer to its
                            // properties through OtherKey. The Type name is read again here, after
                            // its rename, and association Type attributes were already updated to
                            // match.
                            foreach (XmlAttribute associationOtherKey in DBMLDoc.SelectNodes("//dbml:Association[@Type='" +
                                tableNode.SelectSingleNode("dbml:Type/@Name", NameSpaceManager).InnerText +
                                "']/@OtherKey[contains(.,'" + oldPropName + "')]", NameSpaceManager))
                            {
                                string[] keys = associationOtherKey.InnerText.Split(",".ToCharArray());
                                for (int i = 0; i < keys.Length; i++)
                                {
                                    if (keys[i] == oldPropName)
                                    {
                                        keys[i] = newPropName;
                                    }
                                }
                                associationOtherKey.InnerText = string.Join(",", keys);
                            }
                        }
                    }
                    // Association names are handled per table after the type rename, so the layout
                    // lookup below uses the new type name.
                    foreach (XmlAttribute associationName in tableNode.SelectNodes("dbml:Type/dbml:Association/@Name", NameSpaceManager))
                    {
                        bool isSingleAssociation = (associationName.OwnerElement.GetAttribute("Cardinality").Equals("One", StringComparison.InvariantCultureIgnoreCase));

                        //if association isn't singular, see if linked table also lacks a singularity
                        if (!isSingleAssociation)
                        {
                            XmlElement oldCardinality = associationName.OwnerElement;
                            string typeName = oldCardinality.GetAttribute("Type");
                            string othername = oldCardinality.GetAttribute("OtherKey");
                            if (!string.IsNullOrEmpty(typeName) && !string.IsNullOrEmpty(othername))
                            {
                                // Finds the association in the target type whose ThisKey equals
                                // this one's OtherKey. If there is none, or Type or OtherKey is
                                // empty, the association keeps the set preferences.
                                XmlElement othernode = (XmlElement)DBMLDoc.DocumentElement.SelectSingleNode("dbml:Table/dbml:Type[@Name='" + typeName + "']//dbml:Association[@ThisKey='" + othername + "']", NameSpaceManager);
                                if (othernode != null)
                                {
                                    isSingleAssociation = (othernode.GetAttribute("Cardinality").Equals("One", StringComparison.InvariantCultureIgnoreCase));
                                }
                            }
                        }

                        string associationMember = associationName.InnerText;
                        // Single associations use the type preferences and others the set
                        // preferences; layout monikers use the type name after the rename.
                        string newAssociationName = NameTools.MemberName(associationMember, isSingleAssociation ? namePreferences.EntityTypePrefs : namePreferences.EntitySetPrefs, NameContextEnum.Association);
                        associationName.InnerText = newAssociationName;
                        //and the layout file
                        if (DBMLLayoutDoc != null)
                        {
                            // Only the moniker of this exact association under the renamed type is
                            // changed.
                            foreach (XmlAttribute moniker in DBMLLayoutDoc.SelectNodes(
                                            "//AssociationMoniker/@Name[.='/" + oldClassName + "/" + newEntityTypeName + "/" + associationMember + "']"))
                            {
                                moniker.InnerText = "/" + oldClassName + "/" + newEntityTypeName + "/" + newAssociationName;
                            }
                        }
                    }
                } //foreach processTables

                // After all renames, associations that are not foreign keys and lack ThisKey get
                // one built from the primary key properties of their parent Type, in document
                // order, for example OrderID,LineNo.
                foreach (XmlElement association in DBMLDoc.SelectNodes("//dbml:Association[not(@IsForeignKey) or @IsForeignKey='false'][not(@ThisKey)]", NameSpaceManager))
                {
                    string key = "";
                    foreach (XmlElement pkNode in association.ParentNode.SelectNodes("dbml:Column[@IsPrimaryKey='true']", NameSpaceManager))
                    {
                        try
                        {
                            // A missing Member attribute makes this line throw, and the catch
                            // falls back to the column's Name.
                            key += pkNode.SelectSingleNode("@Member").InnerText + ",";
                        }
                        catch
                        {
                            key += pkNode.SelectSingleNode("@Name").InnerText + ",";
                        }
                    }
                    // With no primary key column the key string is empty, and this Substring
                    // throws, ending the run before anything is saved.
                    key = key.Substring(0, key.Length - 1);
                    association.SetAttribute("ThisKey", key);
                }

                // Foreign-key associations lacking OtherKey get one built the same way from the
                // primary key properties of the referenced Type.
                foreach (XmlElement association in DBMLDoc.SelectNodes("//dbml:Association[@IsForeignKey='true'][not(@OtherKey)]", NameSpaceManager))
                {
                    string assType = association.SelectSingleNode("@Type").InnerText;
                    string key = "";
                    foreach (XmlElement pkNode in DBMLDoc.SelectNodes("//dbml:Type[@Name='" + assType + "']/dbml:Column[@IsPrimaryKey='true']", NameSpaceManager))
                    {
                        try
                        {
                            key += pkNode.SelectSingleNode("@Member").InnerText + ",";
                        }
                        catch
                        {
                            key += pkNode.SelectSingleNode("@Name").InnerText + ",";
                        }
                    }
                    key = key.Substring(0, key.Length - 1);
                    association.SetAttribute("OtherKey", key);
                }

                // Function Method names change only when names are based on database objects; with
                // CurrentName they are left as they are.
                foreach (XmlElement funct in DBMLDoc.SelectNodes("//dbml:Function", NameSpaceManager))
                {
                    string spMethodName = funct.GetAttribute("Name");
                    string origFunction = funct.GetAttribute("Method");
                    if (namePreferences.NameBase == NameBaseEnum.DBObject)
                    {
                        string newFunName = NameTools.MemberName(NameTools.PrettifyTableName(spMethodName, namePreferences.ProcedurePrefs.FullyQualifiedName), namePreferences.ProcedurePrefs, NameContextEnum.Procedure);
                        if (newFunName != origFunction)
                        {
                            string tempName = newFunName;
                            int dupNo = 1;
                            // The check covers every function, so a candidate is taken only when
                            // no Method attribute anywhere holds it.
                            while (DBMLDoc.SelectSingleNode("//dbml:Function[@Method='" + tempName + "']", NameSpaceManager) != null)
                            {
                                //find a new name in the case of duplicates
                                tempName = newFunName + dupNo.ToString();
                                dupNo++;
                            }
                            newFunName = tempName;

                            funct.SetAttribute("Method", newFunName);

                            outputPane.OutputString("Renamed procedure/function " + origFunction + " to " + newFunName + "\r\n");
                        }

                    }
                }

                // The comment is appended after the root element, so it ends up at the very end of
                // the saved file.
                DBMLDoc.AppendChild(DBMLDoc.CreateComment("Processed by Garbelio DBML Extensions entity/member name processor on " + DateTime.Now.ToString()));

                if (namePreferences.SavePreferences)
                    namePreferences.Save(projItmDBML);


                //Save the modified DBML and the layout file, if any
                DBMLDoc.Save(DBMLFullPath);
                // The layout file is rewritten only when it was loaded at the start.
                if (DBMLLayoutDoc != null)
                    DBMLLayoutDoc.Save(DBMLFullPath + ".layout");

                // The file is reopened in the IDE so its custom tool can be run on the new
                // contents.
                Window DBMLfile = VSProject.OpenFile(applicationObject, projItmDBML, DBMLFullPath);

                {
                    try
                    {
                        VSProjectItem vsProjectItem = (VSProjectItem)DBMLfile.ProjectItem.Object;
                        vsProjectItem.RunCustomTool();
                    }
                    catch (Exception x)
                    {
                        // If the custom tool throws, saving the reopened document is tried
                        // instead; the original error is reported only when that save fails as
                        // well.
                        try
                        {
                            DBMLfile.Document.Save(DBMLFullPath);
                        }
                        catch
                        {
                            outputPane.OutputString("Code [re]-generation failed. " + x.Message);
                        }
                    }
                }
                outputPane.OutputString("Completed updating entity/member names.\r\n");
            }
            catch (Exception x)
            {
                // The full exception text, stack included, goes to the pane; an exception before
                // the save leaves both files on disk unchanged.
                outputPane.OutputString("Updating entity/member names failed due to exception: " + x.ToString() + "\r\n");
            }
            finally
            {
                if (outputPane != null)
                {
                    applicationObject.Windows.Item(Constants.vsWindowKindOutput).Activate();
                    outputPane.Activate();
                }
                // Cleared on every exit path so the external name tool applies only to this run.
                NameTools.ExternalNameToolName = null;
            }
            return;
        }
    }
}
