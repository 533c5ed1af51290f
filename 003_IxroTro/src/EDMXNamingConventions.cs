/*
 * Renames the entity sets, entity types, properties and navigation properties in an .edmx file,
 * following naming preferences chosen in a dialog. After each rename it rewrites the matching
 * references in mappings, associations, keys and diagram shapes. RenameEntities checks and saves
 * the open document, loads its XML, shows the dialog and closes the editor. It then walks the
 * conceptual model: entity sets first, then each entity type together with its scalar and
 * navigation properties. Each new name is made unique among its siblings and logged to a fresh
 * output pane. Finally the XML is saved, the preferences are optionally stored, and the file is
 * reopened for code regeneration.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using EnvDTE80;
using EnvDTE;
using BrinoTia;

namespace IxroTro
{
    static class EDMXNamingConventions
    {
        /// <summary>
        /// Counter shared by all calls. It numbers each output pane so that repeated runs in one
        /// session get distinct pane names, and it rises even when a run stops early.
        /// </summary>
        static int _renameCount = 1;


        /// <summary>
        /// Renames the entities.
        /// </summary>
        public static void RenameEntities(DTE2 applicationObject, Document document)
        {
            //create an output window
            OutputWindowPane op = applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("Garbelio EDMX Tools Renaming #" + _renameCount.ToString());
            // The Output tool window is brought forward first, and then this run's pane is
            // selected within it.
            applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
            op.Activate();
            _renameCount++;

            try
            {
                // Only files ending in .edmx, compared without regard to case, are processed.
                // Anything else logs a message and returns, still passing through finally.
                if (!document.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
                {
                    op.OutputString("The active document is not a ADO.NET Entity Data Model document.\r\n");
                    return;
                }
                if (document.ReadOnly)
                {
                    op.OutputString("The active document is readonly.\r\n");
                    return;
                }

                //if the file is edited, make sure the be saved before edit
                string fileName = document.FullName;
                // Unsaved edits are written first because the XML is loaded from the file on disk,
                // not from the editor buffer.
                if (!document.Saved)
                {
                    document.Save(fileName);
                }

                XmlDocument edmxDoc = new XmlDocument();
                edmxDoc.Load(fileName);

                EDMXVersionEnum version = EDMXVersionEnum.Unknown;
                // EDMXUtils fills version as an out value. Only the namespace manager is used
                // below, to resolve the edmx, edm and map prefixes in the XPath queries.
                XmlNamespaceManager nsm = EDMXUtils.GetNamespaceManager(edmxDoc, out version);

                // Preferences stored for this file are loaded and given to the dialog, together
                // with the loaded XML and the namespace manager.
                NamePreferences prefs = NamePreferences.GetPreferences(fileName);
                NamingPreferences npDlg = new NamingPreferences();
                npDlg.NamePreferences = prefs;
                npDlg.EDMXFile = edmxDoc;
                npDlg.NameSpaceManager = nsm;

                DialogResult dr = npDlg.ShowDialog();
                // Any result other than OK ends the run without changing the file.
                if (dr == DialogResult.OK)
                {
                    // The dialog may hand back a different preferences object, so prefs is read
                    // again after OK.
                    prefs = npDlg.NamePreferences;
                    if (prefs.UseExternalNameTool)
                    {
                        // The external tool name is set on NameTools only for this run and is
                        // cleared again in finally.
                        NameTools.ExternalNameToolName = prefs.ExternalNameTool;
                    }

                    // The project item is captured before the document is closed; it is used later
                    // to store preferences and to reopen the file.
                    ProjectItem pi = document.ProjectItem;

                    // The editor is closed before the file on disk is rewritten; the document is
                    // saved on close only if it reports unsaved changes.
                    document.Close(document.Saved ? vsSaveChanges.vsSaveChangesNo : vsSaveChanges.vsSaveChangesYes);

                    // The conceptual schema's Namespace qualifies type names in references. For
                    // example, namespace Model and type Customer appear as Model.Customer in
                    // EntitySet and association End attributes.
                    string modelNamespace = edmxDoc.DocumentElement.SelectSingleNode("edmx:Runtime/edmx:ConceptualModels/edm:Schema/@Namespace", nsm).InnerText;

                    op.OutputString("Processing ADO.NET Entity Data Model classes and members\r\n");
                    op.Activate();
                    // These counters count renames only, and their totals go into the closing
                    // summary.
                    int entitySetRows = 0;
                    int entityTypeRows = 0;
                    int propertyRows = 0;
                    int navPropertyRows = 0;
                    int numberOfProperties = 0;

                    #region Entity Sets

                    // first, the EntitySets:
                    foreach (XmlElement entitySet in edmxDoc.DocumentElement.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityContainer/edm:EntitySet", nsm))
                    {
                        numberOfProperties++;
                        string entitySetName = entitySet.GetAttribute("Name");
                        string entitySetBase = null;
                        // With CurrentName the existing set name is reshaped. Otherwise the base
                        // comes from the mapped store table, prettified and schema-qualified or
                        // not according to the entity set preferences.
                        if (prefs.NameBase == NameBaseEnum.CurrentName)
                        {
                            entitySetBase = entitySetName;
                        }
                        else
                        {
                            bool useFQN = prefs.EntitySetPrefs.FullyQualifiedName;
                            entitySetBase = NameTools.PrettifyTableName(EDMXUtils.GetUnderlyingTableName(entitySet, useFQN, nsm), useFQN);
                        }
                        // The null argument passes no owning type name for entity sets, unlike the
                        // property call below, which passes the entity type name.
                        string newEntitySetName = NameTools.MemberName(entitySetBase, prefs.EntitySetPrefs, null, NameContextEnum.EntitySet);

                        // Nothing is written or logged when the generated name equals the current
                        // one.
                        if (newEntitySetName != entitySetName)
                        {
                            // make sure the new name is unique:
                            string uniqueName = newEntitySetName;
                            // Other sibling sets are checked for the candidate name, and a counter
                            // is appended until no sibling matches. If Customers is taken,
                            // Customers1 is tried next, then Customers2; each suffix is added to
                            // the base name, not to the previous candidate.
                            int iCount = 1;
                            while (entitySet.ParentNode.SelectSingleNode("edm:EntitySet[@Name!='" + entitySetName +
                                "'][@Name='" + uniqueName + "']", nsm) != null)
                            {
                                uniqueName = newEntitySetName + iCount.ToString();
                                iCount++;
                            }
                            newEntitySetName = uniqueName;
                            entitySet.SetAttribute("Name", newEntitySetName);
                            entitySetRows++;
                            op.OutputString("Entity set " + entitySetName + " renamed to " + newEntitySetName + "\r\n");

                            //update the assocations 
                            foreach (XmlElement endMember in entitySet.ParentNode.SelectNodes("edm:AssociationSet/edm:End[@EntitySet='" + entitySetName + "']", nsm))
                            {
                                // AssociationSet ends refer to the set by its old plain name,
                                // which is why entitySetName keeps the old value for these
                                // lookups.
                                endMember.SetAttribute("EntitySet", newEntitySetName);
                            }

                            //update the StorageMapping Fragments
                            foreach (XmlElement entitySetMapping in edmxDoc.DocumentElement.SelectNodes("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:EntitySetMapping[@Name='" + entitySetName + "']", nsm))
                            {
                                // The EntitySetMapping that ties this set to its store table is
                                // matched by the old name and given the new one.
                                entitySetMapping.SetAttribute("Name", newEntitySetName);
                            }
                        }
                    }

                    #endregion

                    #region Entity Types

                    // Entity Types next:
                    int numberOfEntityTypes = 0;
                    // Each entity type is renamed first, and then its properties and navigation
                    // properties within the same pass, so member renames see the type's final
                    // name.
                    foreach (XmlElement entityType in edmxDoc.DocumentElement.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityType", nsm))
                    {
                        numberOfEntityTypes++;
                        string entityTypeName = entityType.GetAttribute("Name");
                        string entityTypeBase = null;
                        if (prefs.NameBase == NameBaseEnum.CurrentName)
                        {
                            entityTypeBase = entityTypeName;
                        }
                        else
                        {
                            bool useFQN = prefs.EntityTypePrefs.FullyQualifiedName;
                            entityTypeBase = NameTools.PrettifyTableName(EDMXUtils.GetUnderlyingTableName(entityType, useFQN, nsm), useFQN);
                        }
                        string newEntityTypeName = NameTools.MemberName(entityTypeBase, prefs.EntityTypePrefs, NameContextEnum.EntityType);

                        if (newEntityTypeName != entityTypeName)
                        {
                            // make sure the new name is unique:
                            string uniqueName = newEntityTypeName;
                            // Same suffix scheme as for entity sets, checked only against other
                            // EntityType elements in the schema.
                            int iCount = 1;
                            while (entityType.ParentNode.SelectSingleNode("edm:EntityType[@Name!='" + entityTypeName +
                                "'][@Name='" + uniqueName + "']", nsm) != null)
                            {
                                uniqueName = newEntityTypeName + iCount.ToString();
                                iCount++;
                            }
                            newEntityTypeName = uniqueName;

                            entityType.SetAttribute("Name", newEntityTypeName);
                            entityTypeRows++;
                            op.OutputString("Entity type " + entityTypeName + " renamed to " + newEntityTypeName + "\r\n");

                            //update all EntitySet entries
                            foreach (XmlElement entitySet in edmxDoc.DocumentElement.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityContainer/edm:EntitySet[@EntityType='" + modelNamespace + "." + entityTypeName + "']", nsm))
                            {
                                // EntitySet EntityType attributes hold the namespace-qualified
                                // name, so both the old and the new name are prefixed with
                                // modelNamespace.
                                entitySet.SetAttribute("EntityType", modelNamespace + "." + newEntityTypeName);
                            }
                            foreach (XmlElement endMember in entityType.ParentNode.SelectNodes("edm:Association/edm:End[@Type='" + modelNamespace + "." + entityTypeName + "']", nsm))
                            {
                                // Association ends reference the type in the same qualified form.
                                endMember.SetAttribute("Type", modelNamespace + "." + newEntityTypeName);
                            }

                            //update the StorageMapping Fragments
                            foreach (XmlElement entityTypeMapping in edmxDoc.DocumentElement.SelectNodes("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:EntitySetMapping/map:EntityTypeMapping[@TypeName='IsTypeOf(" + modelNamespace + "." + entityTypeName + ")' or @TypeName='" + modelNamespace + "." + entityTypeName + "']", nsm))
                            {
                                // Mappings may name the type plainly or as
                                // IsTypeOf(Namespace.Type), and the form found is kept. For
                                // example, IsTypeOf(Model.Cust) becomes IsTypeOf(Model.Customer).
                                entityTypeMapping.SetAttribute("TypeName", entityTypeMapping.GetAttribute("TypeName").StartsWith("IsTypeOf(") ? "IsTypeOf(" + modelNamespace + "." + newEntityTypeName + ")" : modelNamespace + "." + newEntityTypeName);
                            }

                            //update the designer info:
                            foreach (XmlElement entityTypeShape in edmxDoc.DocumentElement.SelectNodes("edmx:Designer/edmx:Diagrams/edmx:Diagram/edmx:EntityTypeShape[@EntityType='" + modelNamespace + "." + entityTypeName + "']", nsm))
                            {
                                // Diagram shapes in the designer section are updated so that the
                                // diagram keeps pointing at the renamed type.
                                entityTypeShape.SetAttribute("EntityType", modelNamespace + "." + newEntityTypeName);
                            }

                            // From here on entityTypeName holds the new name. The property and
                            // navigation lookups below can then match the mappings and association
                            // ends that were just rewritten to it, and the log messages show it.
                            entityTypeName = newEntityTypeName;
                        }

                        // Properties for the current entity type:
                        foreach (XmlElement property in entityType.SelectNodes("edm:Property", nsm))
                        {
                            // inner loop for Properties:
                            string propertyName = property.GetAttribute("Name");
                            string propertyBase = null;
                            // With CurrentName the existing property name is the base; otherwise
                            // the base is the mapped store column name.
                            if (prefs.NameBase == NameBaseEnum.CurrentName)
                            {
                                propertyBase = propertyName;
                            }
                            else
                            {
                                propertyBase = EDMXUtils.GetUnderlyingColumnName(property, nsm);
                            }
                            // The entity type name is passed as context to the property naming.
                            string newPropertyName = NameTools.MemberName(propertyBase, prefs.PropertyPrefs, entityTypeName, NameContextEnum.Property);

                            if (newPropertyName != propertyName)
                            {
                                // make sure the new name is unique:
                                string uniqueName = newPropertyName;
                                // A candidate is rejected while another scalar property, any
                                // navigation property of the type, or the type's own name already
                                // uses it; the next numeric suffix is then tried.
                                int iCount = 1;
                                while (property.ParentNode.SelectSingleNode("edm:Property[@Name!='" + propertyName +
                                    "'][@Name='" + uniqueName + "']", nsm) != null ||
                                    property.ParentNode.SelectSingleNode("edm:NavigationProperty[@Name='" + uniqueName + "']", nsm) != null ||
                                    uniqueName == entityTypeName)
                                {
                                    uniqueName = newPropertyName + iCount.ToString();
                                    iCount++;
                                }
                                newPropertyName = uniqueName;

                                // The mapping, constraint and key updates below still look up the
                                // old name, kept in propertyName.
                                property.SetAttribute("Name", newPropertyName);
                                propertyRows++;
                                op.OutputString("Property " + entityTypeName + "." + propertyName + " renamed to " + newPropertyName + "\r\n");

                                //update the StorageMapping Fragments
                                foreach (XmlElement scalarPropertyMapping in edmxDoc.DocumentElement.SelectNodes("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:EntitySetMapping/map:EntityTypeMapping[@TypeName='IsTypeOf(" + modelNamespace + "." + entityTypeName + ")' or @TypeName='" + modelNamespace + "." + entityTypeName + "']/map:MappingFragment/map:ScalarProperty[@Name='" + propertyName + "']", nsm))
                                {
                                    // Scalar and complex property mappings sit inside the
                                    // fragments of this type's EntityTypeMapping, matched in both
                                    // TypeName forms.
                                    scalarPropertyMapping.SetAttribute("Name", newPropertyName);
                                }
                                foreach (XmlElement complexPropertyMapping in edmxDoc.DocumentElement.SelectNodes("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:EntitySetMapping/map:EntityTypeMapping[@TypeName='IsTypeOf(" + modelNamespace + "." + entityTypeName + ")' or @TypeName='" + modelNamespace + "." + entityTypeName + "']/map:MappingFragment/map:ComplexProperty[@Name='" + propertyName + "']", nsm))
                                {
                                    complexPropertyMapping.SetAttribute("Name", newPropertyName);
                                }

                                //update the foreign key constraints:
                                foreach (XmlElement associationEndMember in entityType.ParentNode.SelectNodes("edm:Association/edm:End[@Type='" + modelNamespace + "." + entityTypeName + "']", nsm))
                                {
                                    // For each association in which this type is an end, the end's
                                    // role selects the matching side of the referential
                                    // constraint; the edm:* step matches whichever child carries
                                    // that Role, and only its PropertyRef entries are renamed.
                                    string associationName = ((XmlElement)associationEndMember.ParentNode).GetAttribute("Name");
                                    string roleName = associationEndMember.GetAttribute("Role");
                                    foreach (XmlElement propertyRef in associationEndMember.ParentNode.SelectNodes("edm:ReferentialConstraint/edm:*[@Role='" + roleName + "']/edm:PropertyRef[@Name='" + propertyName + "']", nsm))
                                    {
                                        propertyRef.SetAttribute("Name", newPropertyName);
                                    }

                                    // The association set mapping for the same association is
                                    // found by its namespace-qualified name. Its end property for
                                    // this role is selected, and the scalar properties under it
                                    // are renamed as well.
                                    foreach (XmlElement associationSetEnd in edmxDoc.DocumentElement.SelectNodes("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:AssociationSetMapping[@TypeName='" + modelNamespace + "." + associationName + "']/map:EndProperty[@Name='" + roleName + "']", nsm))
                                    {
                                        foreach (XmlElement scalarProperty in associationSetEnd.SelectNodes("map:ScalarProperty[@Name='" + propertyName + "']", nsm))
                                        {
                                            scalarProperty.SetAttribute("Name", newPropertyName);
                                        }
                                    }
                                }

                                //Primary keys:
                                foreach (XmlElement primaryKeyProp in entityType.SelectNodes("edm:Key/edm:PropertyRef[@Name='" + propertyName + "']", nsm))
                                {
                                    // Key PropertyRef entries in the type's own key follow the
                                    // property to its new name.
                                    primaryKeyProp.SetAttribute("Name", newPropertyName);
                                }
                            }
                        }

                        #region Navigation Properties
                        // Navigation properties loop:
                        foreach (XmlElement navigationProperty in entityType.SelectNodes("edm:NavigationProperty", nsm))
                        {
                            string navPropertyName = navigationProperty.GetAttribute("Name");
                            string navigationPropertyBase = null;
                            if (prefs.NameBase == NameBaseEnum.CurrentName)
                            {
                                navigationPropertyBase = navPropertyName;
                            }
                            else
                            {
                                // The FQN flag comes from the entity type preferences whatever the
                                // multiplicity, and the base name is derived from the table that
                                // EDMXUtils resolves for the navigation property.
                                bool useFQN = prefs.EntityTypePrefs.FullyQualifiedName;
                                navigationPropertyBase = NameTools.PrettifyTableName(EDMXUtils.GetNavPropertysUnderlyingTableName(navigationProperty, useFQN, nsm), useFQN);
                            }

                            // extract the multiplicity:
                            string multiplicity = GetToRoleMultiplicity(navigationProperty,
                                (XmlElement)entityType.ParentNode,
                                nsm);
                            string newNavPropertyName = null;
                            // The far end's multiplicity picks the preference set. * uses the
                            // entity set preferences, and 1, 0 and 0..1 use the entity type
                            // preferences. Any other value, including the fallback value returned
                            // when the lookup fails, uses the property preferences.
                            switch (multiplicity)
                            {
                                case "*":
                                    newNavPropertyName = NameTools.MemberName(navigationPropertyBase, prefs.EntitySetPrefs, NameContextEnum.NavigationProperty);
                                    break;
                                case "1":
                                case "0":
                                case "0..1":
                                    newNavPropertyName = NameTools.MemberName(navigationPropertyBase, prefs.EntityTypePrefs, NameContextEnum.NavigationProperty);
                                    break;
                                default:
                                    newNavPropertyName = NameTools.MemberName(navigationPropertyBase, prefs.PropertyPrefs, NameContextEnum.NavigationProperty);
                                    break;
                            }

                            //if the new name is the same as the currentName, don't update..
                            if (newNavPropertyName != navPropertyName)
                            {
                                // make sure the new name is unique:
                                string uniqueName = newNavPropertyName;
                                int iCount = 1;
                                // A candidate is rejected while any scalar property, another
                                // navigation property, or the type itself already uses it.
                                while (navigationProperty.ParentNode.SelectSingleNode("edm:Property[@Name='" + uniqueName + "']", nsm) != null ||
                                    navigationProperty.ParentNode.SelectSingleNode("edm:NavigationProperty[@Name!='" + navPropertyName +
                                    "'][@Name='" + uniqueName + "']", nsm) != null ||
                                    uniqueName == entityTypeName
                                    )
                                {
                                    uniqueName = newNavPropertyName + iCount.ToString();
                                    iCount++;
                                }
                                newNavPropertyName = uniqueName;
                                // Only the NavigationProperty Name changes; this rename leaves the
                                // mapping sections untouched.
                                navigationProperty.SetAttribute("Name", newNavPropertyName);
                                navPropertyRows++;
                                op.OutputString("Navigation Property " + entityTypeName + "." + navPropertyName + " renamed to " + newNavPropertyName + "\r\n");
                            }
                        }
                        #endregion
                    } //entityType

                    // show the results:
                    op.OutputString(entitySetRows.ToString() + " entity sets updated.\r\n"
                        + entityTypeRows.ToString() + " entity types updated.\r\n"
                        + propertyRows.ToString() + " properties updated.\r\n"
                        + navPropertyRows.ToString() + " navigation properties updated.\r\n");

                    #endregion

                    #region Save and refresh edmx
                    // A timestamped XML comment is appended to the root element before saving,
                    // recording that the file was processed.
                    edmxDoc.DocumentElement.AppendChild(edmxDoc.CreateComment("Processed by Garbelio EDMX Tools entity/member name processor on " + DateTime.Now.ToString()));
                    // The file is written back to the path it was loaded from while the editor is
                    // closed.
                    edmxDoc.Save(fileName);

                    // Preferences are stored through the project item only when the dialog's
                    // SavePreferences flag is set.
                    if (prefs.SavePreferences)
                    {
                        prefs.Save(pi);
                    }

                    // A failure to reopen is logged and not rethrown; edmw then stays null, so
                    // regeneration is skipped.
                    Window edmw = null;
                    try
                    {
                        //reopen the document:
                        edmw = VSProject.OpenFile(applicationObject, pi, fileName);
                    }
                    catch (Exception e)
                    {
                        op.OutputString("Failed to re-open the EDMX file. (" + e.Message + ") \r\n");
                    }
                    //refrech/regen the Code:
                    if (edmw != null)
                    {
                        try
                        {
                            // Regeneration runs the item's custom tool through the VSLangProj
                            // project item. If that throws, saving the reopened document is tried
                            // instead, and the first error is logged only when that save fails
                            // too.
                            VSLangProj.VSProjectItem viw = (VSLangProj.VSProjectItem)edmw.ProjectItem.Object;
                            viw.RunCustomTool();
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                edmw.Document.Save(fileName);
                            }
                            catch
                            {
                                op.OutputString("Code [re]-generation failed. " + ex.Message);
                            }
                        }
                    }

                    #endregion

                    op.OutputString("Completed updating entity/member names.\r\n");
                }
            }
            catch (Exception ex)
            {
                // Any exception from the checks onward is reported with its full text. If it
                // happens after the XML was saved, the renamed file is already on disk.
                op.OutputString("Updating entity/member names failed due to exception: " + ex.ToString() + "\r\n");
            }
            finally
            {
                if (op != null)
                {
                    // The output pane is brought forward again on every exit path so the log stays
                    // visible.
                    applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
                    op.Activate();
                }
                // ExternalNameToolName is static state on NameTools; clearing it here keeps a
                // later run without the external tool option from inheriting it.
                NameTools.ExternalNameToolName = null;
            }
        }

        
        /// <summary>
        /// Gets the to role multiplicity.
        /// </summary>
        private static string GetToRoleMultiplicity(XmlElement navigationProperty, XmlElement csdlSchema, XmlNamespaceManager nsm)
        {
            try
            {
                string schemaNamespace = csdlSchema.GetAttribute("Namespace");
                string relationship = navigationProperty.GetAttribute("Relationship");
                // Relationship holds the namespace, a dot and the association name, so skipping
                // the namespace length plus one character leaves the name. For example, namespace
                // Model and relationship Model.FK_Order_Customer give FK_Order_Customer.
                string associationName = relationship.Substring(schemaNamespace.Length + 1);
                XmlElement association = (XmlElement)csdlSchema.SelectSingleNode("edm:Association[@Name='" + associationName + "']", nsm);
                if (association != null)
                {
                    string toRole = navigationProperty.GetAttribute("ToRole");
                    // The End whose Role equals ToRole is the far side of the navigation, and its
                    // Multiplicity attribute is returned as written, such as * or 0..1.
                    XmlElement toEndMember = (XmlElement)association.SelectSingleNode("edm:End[@Role='" + toRole + "']", nsm);
                    if (toEndMember != null)
                    {
                        return toEndMember.GetAttribute("Multiplicity");
                    }
                }
            }
            catch { }
            // A missing association or end, or any exception such as a Relationship shorter than
            // the namespace, ends here with U, which matches no case in the caller's switch.
            return "U";
        }
    }
}
