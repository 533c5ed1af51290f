/*
 * Renames the entity sets, entity types, properties and navigation properties of an .edmx file by
 * naming preferences chosen in a dialog. It rewrites the references to renamed sets, types and
 * properties in the conceptual model, the mappings and the designer diagram. RenameEntities saves
 * the document, edits it as XML, closes the editor, runs the passes in order under a license
 * limit, saves the XML, and then reopens the file to regenerate code. Later passes match names
 * that earlier passes have already changed. Output goes to a new pane for each call, and
 * NameTools.ExternalNameToolName is static state that is set for one call and cleared in finally.
 */
using System;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using System.Xml;
using BrinoTia;


namespace DradeTec
{
    static class EDMXNamingConventions
    {
        /// <summary>
        /// Numbers the Output pane of each call so separate runs write to separate panes; it grows
        /// by one per call and is never reset.
        /// </summary>
        static int _renameCount = 1;

        public static void RenameEntities(DTE2 applicationObject, Document document)
        {
            // The pane is created before the try, so it exists when the finally block reactivates
            // it.
            OutputWindowPane owindow = applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("Garbelio EDMX Tools Renaming #" + _renameCount.ToString());

            (applicationObject.Windows.Item(Constants.vsWindowKindOutput)).Activate();
            owindow.Activate();
            _renameCount++;

            try
            {
                // Early returns still pass through finally, which reactivates the pane and clears
                // the external name tool.
                if ((!document.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase)))
                {
                    owindow.OutputString("The active document is not a ADO.NET Entity Data Model document.\r\n");
                    return;
                }
                else if (document.ReadOnly)
                {
                    owindow.OutputString("The active document is readonly.\r\n");
                    return;
                }


                string edmxpath = document.FullName;

                //save the file to ensure that the in-memory version matches the one saved to the disk
                if (!document.Saved)
                    document.Save(edmxpath);

                //load the XML document
                XmlDocument edmx = new XmlDocument();
                edmx.Load(edmxpath);

                EDMXVersionEnum edmxversion;
                // The manager supplies the edmx, edm and map prefixes used by every XPath below;
                // the version output is not read later in this method.
                XmlNamespaceManager nsmanager = EDMXUtils.GetNamespaceManager(edmx, out edmxversion);

                NamePreferences prefs = NamePreferences.GetPreferences(edmxpath);
                NamingPreferences namepreferences = new NamingPreferences();
                namepreferences.NamePreferences = prefs;
                namepreferences.EDMXFile = edmx;
                namepreferences.NameSpaceManager = nsmanager;

                // Any result other than OK skips all of the work; the document then stays open and
                // the XML on disk is untouched.
                DialogResult result = namepreferences.ShowDialog();

                if (result == DialogResult.OK)
                {

                    prefs = namepreferences.NamePreferences;                    

                    // Set only for this call and cleared in finally, so later runs without this
                    // option do not pick up the tool.
                    if (prefs.UseExternalNameTool)
                        NameTools.ExternalNameToolName = prefs.ExternalNameTool;

                    ProjectItem edmxfile = document.ProjectItem;
                    // The editor is closed before the XML is changed and saved, and the file is
                    // opened again afterwards so the editor shows the new content. The XML was
                    // already loaded above, so saving on close does not affect it.
                    document.Close(document.Saved ? vsSaveChanges.vsSaveChangesNo : vsSaveChanges.vsSaveChangesYes);

                    // The conceptual namespace prefixes every type reference matched below: a type
                    // Customer in namespace Model is referred to as "Model.Customer".
                    string cspacenamespace = edmx.DocumentElement.SelectSingleNode("edmx:Runtime/edmx:ConceptualModels/edm:Schema/@Namespace", nsmanager).InnerText;
                    owindow.OutputString("Processing ADO.NET Entity Data Model classes and members\r\n");
                    owindow.Activate();

                    License license = License.GetLicense();
                    // LicenseLevel is used as the highest number of entity sets handled per file.
                    int maxentitysetsperfile = license.LicenseLevel;

                    string classname, cleanclassname, newclassname;
                    int suffix;



                    // When this branch runs, the license window is shown and the limit is updated,
                    // but the renaming passes in the else branch are not entered during this call;
                    // the file is still reopened below and the custom tool run.
                    if (!license.IsValid() || !StrongName.VerifyStrongName())
                    {
                        LicenseWindow licenseWindow = new LicenseWindow();
                        licenseWindow.ShowDialog();
                        license = License.GetLicense();

                        if (!license.IsValid())
                        {
                            owindow.OutputString("Your license for the Garbelio EDMX Tools has expired, or has not been activated. Please visit http://www.garbelio.example/edmxtools/ to update your license.\r\n\r\n");
                            maxentitysetsperfile = 0;
                        }
                        else
                        {
                            maxentitysetsperfile = license.LicenseLevel;
                        }
                    }
                    else
                    {
                        int entitysets = 0;
                        int entitytypes = 0;
                        int properties = 0;
                        int navproperties = 0;
                        int counter = 0;

                        // First pass: entity sets in the entity container.
                        foreach (XmlElement entityset in edmx.DocumentElement.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityContainer/edm:EntitySet", nsmanager))
                        {

                            counter++;

                            classname = entityset.GetAttribute("Name");

                            // counter counts every entity set seen, renamed or not, so with a
                            // limit of 5 the sixth set stops this pass before it is renamed.
                            if (counter > maxentitysetsperfile)
                            {
                                owindow.OutputString("Your current license allows a maximum of " + maxentitysetsperfile.ToString() + " entity sets per EDMX file to be processed by this add-in. Stopped processing at " + classname + "\r\n");
                                owindow.OutputString("Please visit http://www.garbelio.example/dbmltools/ for details on the licensing options.\r\n");
                                break;
                            }

                            // With NameBase CurrentName the existing name is reworked; otherwise
                            // the name starts from the mapped store table, prettified, with the
                            // schema included when FullyQualifiedName is set.
                            string name = null;
                            if (prefs.NameBase == NameBaseEnum.CurrentName)
                                name = classname;
                            else
                            {
                                bool qualified = prefs.EntitySetPrefs.FullyQualifiedName;
                                name = NameTools.PrettifyTableName(EDMXUtils.GetUnderlyingTableName(entityset, qualified, nsmanager), qualified);
                            }

                            string proposedname = NameTools.MemberName(name, prefs.EntitySetPrefs, null, NameContextEnum.EntitySet);

                            if (proposedname != classname)
                            {

                                string unsuffixed_proposedname = proposedname;
                                suffix = 1;

                                // Looks for another entity set, not the one being renamed, that
                                // already uses the proposed name, and appends 1, 2 and so on to
                                // the unsuffixed name until none does: if Orders and Orders1 are
                                // taken, the result is Orders2.
                                while (entityset.ParentNode.SelectSingleNode("edm:EntitySet[@Name!='" + classname + "'][@Name='" + proposedname + "']", nsmanager) != null)
                                {
                                    proposedname = unsuffixed_proposedname + suffix.ToString();
                                    suffix++;
                                }

                                entityset.SetAttribute("Name", proposedname);
                                entitysets++;
                                owindow.OutputString("Entity set " + classname + " renamed to " + proposedname + "\r\n");

                                // Association set ends and entity set mappings still hold the old
                                // name, so each one is pointed at the new name.
                                foreach (XmlElement entitysettype in entityset.ParentNode.SelectNodes("edm:AssociationSet/edm:End[@EntitySet='" + classname + "']", nsmanager))
                                    entitysettype.SetAttribute("EntitySet", proposedname);

                                foreach (XmlElement entitysettype in edmx.DocumentElement.SelectNodes("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:EntitySetMapping[@Name='" + classname + "']", nsmanager))
                                    entitysettype.SetAttribute("Name", proposedname);
                            }
                        }


                        // Second pass: entity types and their members.
                        foreach (XmlElement entitytype in edmx.DocumentElement.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityType", nsmanager))
                        {

                            classname = entitytype.GetAttribute("Name");

                            // counter is not advanced in this pass, so it only stops here when the
                            // entity-set pass already went past the limit; then it stops at the
                            // first entity type.
                            if (counter > maxentitysetsperfile)
                            {
                                owindow.OutputString("Your current license allows a maximum of " + maxentitysetsperfile.ToString() + " entity sets per EDMX file to be processed by this add-in. Stopped processing at " + classname + "\r\n");
                                owindow.OutputString("Please visit http://www.garbelio.example/edmxtools/ for details on the licensing options.\r\n");
                                break;
                            }

                            string name = null;
                            if (prefs.NameBase == NameBaseEnum.CurrentName)
                                name = classname;
                            else
                            {
                                bool qualified = prefs.EntityTypePrefs.FullyQualifiedName;
                                name = NameTools.PrettifyTableName(EDMXUtils.GetUnderlyingTableName(entitytype, qualified, nsmanager), qualified);
                            }

                            string proposedname = NameTools.MemberName(name, prefs.EntityTypePrefs, NameContextEnum.EntityType);

                            if (proposedname != classname)
                            {
                                string unsuffixed_name = proposedname;
                                suffix = 1;

                                // Uses the same suffix scheme as entity sets, checked among the
                                // sibling entity types.
                                while (entitytype.ParentNode.SelectSingleNode("edm:EntityType[@Name!='" + classname + "'][@Name='" + proposedname + "']", nsmanager) != null)
                                {
                                    proposedname = unsuffixed_name + suffix.ToString();
                                    suffix++;
                                }

                                entitytype.SetAttribute("Name", proposedname);
                                entitytypes++;
                                owindow.OutputString("Entity type " + classname + " renamed to " + proposedname + "\r\n");

                                //in CSDL..
                                foreach (XmlElement entitysettype in edmx.DocumentElement.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityContainer/edm:EntitySet[@EntityType='" + cspacenamespace + "." + classname + "']", nsmanager))
                                    entitysettype.SetAttribute("EntityType", cspacenamespace + "." + proposedname);

                                // Association ends name the type with its namespace, so the match
                                // and the new value both use the qualified form; the mapping
                                // update that follows keeps an IsTypeOf(...) wrapper when the old
                                // value had one.
                                foreach (XmlElement endtype in entitytype.ParentNode.SelectNodes("edm:Association/edm:End[@Type='" + cspacenamespace + "." + classname + "']", nsmanager))
                                    endtype.SetAttribute("Type", cspacenamespace + "." + proposedname);

                                // in the mapping..
                                foreach (XmlElement endtype in edmx.DocumentElement.SelectNodes("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:EntitySetMapping/map:EntityTypeMapping[@TypeName='IsTypeOf(" + cspacenamespace + "." + classname + ")' or @TypeName='" + cspacenamespace + "." + classname + "']", nsmanager))
                                    endtype.SetAttribute("TypeName", endtype.GetAttribute("TypeName").StartsWith("IsTypeOf(", StringComparison.Ordinal) ? "IsTypeOf(" + cspacenamespace + "." + proposedname + ")" : cspacenamespace + "." + proposedname);

                                //in the designer..
                                // edmx:Designer/Diagrams/Diagram/EntityTypeShape

                                foreach (XmlElement n in edmx.DocumentElement.SelectNodes("edmx:Designer/edmx:Diagrams/edmx:Diagram/edmx:EntityTypeShape[@EntityType='" + cspacenamespace + "." + classname + "']", nsmanager))
                                    n.SetAttribute("EntityType", cspacenamespace + "." + proposedname);

                                // classname takes the new name only after every reference has been
                                // rewritten, because the property pass below builds its mapping
                                // XPath from classname, and the EntityTypeMapping TypeName now
                                // holds the new name.
                                classname = proposedname;
                            }

                            // Scalar properties of this type; each rename is followed by updates
                            // to the mapping, the referential constraints, the association set
                            // mappings and the key.
                            foreach (XmlElement property in entitytype.SelectNodes("edm:Property", nsmanager))
                            {
                                string propertyname = property.GetAttribute("Name");

                                name = null;
                                // With CurrentName the property's own name is reworked; otherwise
                                // the mapped column name is the starting point.
                                if (prefs.NameBase == NameBaseEnum.CurrentName)
                                    name = propertyname;
                                else
                                    name = EDMXUtils.GetUnderlyingColumnName(property, nsmanager);

                                proposedname = NameTools.MemberName(name, prefs.PropertyPrefs, classname, NameContextEnum.Column);
                                if (proposedname != propertyname)
                                {
                                    string unsuffixed_proposedname = proposedname;
                                    suffix = 1;
                                    // A candidate is rejected while another property of this type
                                    // has it, while a navigation property has it, or while it
                                    // equals the type's name, and a number is appended as with
                                    // entity sets: for type Order, a proposed Order becomes
                                    // Order1.
                                    while ((property.ParentNode.SelectSingleNode("edm:Property[@Name!='" + propertyname + "'][@Name='" + proposedname + "']",
                                            nsmanager) != null) ||
                                            (property.ParentNode.SelectSingleNode("edm:NavigationProperty[@Name='" + proposedname + "']",
                                            nsmanager) != null) ||
                                            proposedname == classname)
                                    {
                                        proposedname = unsuffixed_proposedname + suffix.ToString();
                                        suffix++;
                                    }

                                    property.SetAttribute("Name", proposedname);
                                    properties++;
                                    owindow.OutputString("Property " + classname + "." + propertyname + " renamed to " + proposedname + "\r\n");

                                    //and update all references...

                                    // update the ScalarPropery element for this property
                                    foreach (XmlElement n in edmx.DocumentElement.SelectNodes("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:EntitySetMapping/map:EntityTypeMapping[@TypeName='IsTypeOf(" + cspacenamespace + "." + classname + ")' or @TypeName='" + cspacenamespace + "." + classname + "']/map:MappingFragment/map:ScalarProperty[@Name='" + propertyname + "']", nsmanager))
                                        n.SetAttribute("Name", proposedname);

                                    // edm:Association/End result/association end
                                    foreach (XmlElement endtype in entitytype.ParentNode.SelectNodes("edm:Association/edm:End[@Type='" + cspacenamespace + "." + classname + "']", nsmanager))
                                    {
                                        // Each association that has an end of this type is
                                        // visited; the association's name and the end's role
                                        // select the constraint and the set mapping that may name
                                        // this property.
                                        string associationname = ((XmlElement)(endtype.ParentNode)).GetAttribute("Name");
                                        string associationend = endtype.GetAttribute("Role");

                                        // update the PropertyRef for this property
                                        foreach (XmlElement n in endtype.ParentNode.SelectNodes("edm:ReferentialConstraint/edm:*[@Role='" + associationend + "']/edm:PropertyRef[@Name='" + propertyname + "']", nsmanager))
                                            n.SetAttribute("Name", proposedname);

                                        //find the AssociationSetMapping associated with ths End, and update the ScalarProperty Names                                

                                        foreach (XmlElement associationsetmappingendproperty in edmx.DocumentElement.SelectNodes("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:AssociationSetMapping[@TypeName='" + cspacenamespace + "." + associationname + "']/map:EndProperty[@Name='" + associationend + "']", nsmanager))
                                        {
                                            // Only ScalarProperty elements under the EndProperty
                                            // for this role are renamed, so the same column name
                                            // under the other end is left as it is.
                                            foreach (XmlElement n in associationsetmappingendproperty.SelectNodes("map:ScalarProperty[@Name='" + propertyname + "']", nsmanager))
                                                n.SetAttribute("Name", proposedname);
                                        }
                                    }

                                    //finally, update the key designator, if this is a PK property
                                    foreach (XmlElement n in entitytype.SelectNodes("edm:Key/edm:PropertyRef[@Name='" + propertyname + "']", nsmanager))
                                        n.SetAttribute("Name", proposedname);

                                }
                            }

                            // Navigation properties come after the scalar ones, so the collision
                            // check sees scalar names that have already changed.
                            foreach (XmlElement navproperty in entitytype.SelectNodes("edm:NavigationProperty", nsmanager))
                            {
                                string propertyname = navproperty.GetAttribute("Name");

                                name = null;
                                if (prefs.NameBase == NameBaseEnum.CurrentName)
                                    name = propertyname;
                                else
                                {
                                    // The base name comes from the table at the other end of the
                                    // relationship, using the entity type's qualification setting.
                                    bool qualified = prefs.EntityTypePrefs.FullyQualifiedName;
                                    name = NameTools.PrettifyTableName(EDMXUtils.GetNavPropertysUnderlyingTableName(navproperty, qualified, nsmanager), qualified);
                                }

                                // The target end's multiplicity picks the preferences: "*" uses
                                // the entity set preferences, one-valued ends use the entity type
                                // preferences, and anything else, including the "U" returned when
                                // the multiplicity cannot be read, uses the property preferences.
                                string multiplicity = GetToRoleMultiplicity(navproperty, (XmlElement)entitytype.ParentNode, nsmanager);

                                proposedname = null;

                                switch (multiplicity)
                                {
                                    case "*":
                                        proposedname = NameTools.MemberName(name, prefs.EntitySetPrefs, NameContextEnum.NavigationProperty);
                                        break;
                                    case "1":
                                    case "0":
                                    case "0..1":
                                        proposedname = NameTools.MemberName(name, prefs.EntityTypePrefs, NameContextEnum.NavigationProperty);
                                        break;
                                    default:
                                        proposedname = NameTools.MemberName(name, prefs.PropertyPrefs, NameContextEnum.NavigationProperty);
                                        break;
                                }


                                if (proposedname != propertyname)
                                {
                                    string unsuffixed_proposedname = proposedname;
                                    suffix = 1;
                                    // Uses the same suffix rule, checked against scalar
                                    // properties, the other navigation properties and the type's
                                    // name.
                                    while ((navproperty.ParentNode.SelectSingleNode("edm:Property[@Name='" + proposedname + "']", nsmanager) != null) ||
                                            (navproperty.ParentNode.SelectSingleNode("edm:NavigationProperty[@Name!='" + propertyname + "'][@Name='" + proposedname + "']", nsmanager) != null) ||
                                            proposedname == classname)
                                    {
                                        proposedname = unsuffixed_proposedname + suffix.ToString();
                                        suffix++;
                                    }


                                    // Only the Name attribute is changed; this code updates no
                                    // other element for a renamed navigation property.
                                    navproperty.SetAttribute("Name", proposedname);

                                    navproperties++;
                                    owindow.OutputString("Navigation Property " + classname + "." + propertyname + " renamed to " + proposedname + "\r\n");
                                }
                            }
                        }
                        // Totals count renamed items only; items whose proposed name equals the
                        // current one are not counted.
                        owindow.OutputString(entitysets.ToString() + " entity sets updated.\r\n");
                        owindow.OutputString(entitytypes.ToString() + " entity types updated.\r\n");
                        owindow.OutputString(properties.ToString() + " properties updated.\r\n");
                        owindow.OutputString(navproperties.ToString() + " navigation properties updated.\r\n");

                        // Appends a comment with the local time to the document's root element
                        // before saving.
                        edmx.DocumentElement.AppendChild(edmx.CreateComment("Processed by Garbelio EDMX Tools entity/member name processor on " + System.DateTime.Now.ToString()));

                        edmx.Save(edmxpath);
                                        
                        // edmxfile was captured before the editor was closed, so the preferences
                        // can be saved to that project item.
                        if (prefs.SavePreferences)
                            prefs.Save(edmxfile);
                    }

                    // Reopen the file and run the custom tool
                    Window window = VSProject.OpenFile(applicationObject, edmxfile, edmxpath);
                    try
                    {
                        // RunCustomTool regenerates code from the saved file; if it fails, the
                        // document is saved as it stands, and only if that also fails is the
                        // custom tool's error reported.
                        VSLangProj.VSProjectItem vsprojitem = (VSLangProj.VSProjectItem)window.ProjectItem.Object;
                        vsprojitem.RunCustomTool();
                    }
                    catch (Exception Excp)
                    {
                        try
                        {
                            //if that fails, just save it as-is
                            window.Document.Save(edmxpath);
                        }
                        catch
                        {
                            owindow.OutputString("Code [re]-generation failed. " + Excp.Message);
                        }
                    }


                    owindow.OutputString("Completed updating entity/member names.\r\n");




                }

            }
            catch (Exception Excp)
            {
                // Any failure in the steps above lands here with the full exception text; steps
                // done before the failure are not undone, so the editor may already be closed.
                owindow.OutputString("Updating entity/member names failed due to exception: " + Excp.ToString() + "\r\n");

            }
            finally
            {
                if (owindow != null)
                {
                    (applicationObject.Windows.Item(Constants.vsWindowKindOutput)).Activate();
                    owindow.Activate();
                }

                // Cleared on every exit, including early returns and failures.
                NameTools.ExternalNameToolName = null;
            }
        }

        /// <summary>
        /// Returns the Multiplicity of the association end that a navigation property points to, or
        /// "U" when the association or end cannot be found or reading them throws.
        /// </summary>
        static string GetToRoleMultiplicity(XmlElement navigationProperty, XmlElement csdlSchema, XmlNamespaceManager nsm)
        {
            try
            {
                string csdlNamespace = csdlSchema.GetAttribute("Namespace");

                string relationship = navigationProperty.GetAttribute("Relationship");
                // Strips the schema namespace and its dot: Relationship "Model.FK_Orders" in
                // namespace "Model" (length 5) gives the substring from index 6, "FK_Orders". A
                // Relationship shorter than the namespace plus the dot throws and yields "U".
                string association = relationship.Substring(csdlNamespace.Length + 1);

                XmlElement associationelement = (XmlElement)csdlSchema.SelectSingleNode("edm:Association[@Name='" + association + "']", nsm);

                if (associationelement != null)
                {
                    string toRole = navigationProperty.GetAttribute("ToRole");
                    // The End is found by matching its Role to the navigation property's ToRole.
                    XmlElement toRoleElement = (XmlElement)associationelement.SelectSingleNode("edm:End[@Role='" + toRole + "']", nsm);
                    if (toRoleElement != null)
                        return toRoleElement.GetAttribute("Multiplicity");
                }
                return "U";
            }
            catch
            {
                return "U";
            }
        }


    }


}
