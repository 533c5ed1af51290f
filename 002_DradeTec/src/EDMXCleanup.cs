/*
 * Runs the EDMX cleanup command on the active Visual Studio document and reports progress in a new
 * numbered Output pane. It checks that the document is a writable .edmx file, saves and closes it,
 * loads its XML from disk, and checks the license and the entity set count against the license
 * level. The inconsistency editor then edits the loaded XML; on OK the file is saved, reopened and
 * its custom tool is rerun. Every exception ends up as a message in the pane.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using System.Data.SqlClient;
using VSLangProj;
using System.Xml;

namespace DradeTec
{
    static class EDMXCleanup
    {
        /// <summary>
        /// Static, so each run in the process gets the next pane number, starting at 1.
        /// </summary>
        static int _cleanupCount = 1;

        public static void CleanupEDMX(DTE2 applicationObject, EnvDTE.Document document)
        {
            // The pane is created before the try so that finally can bring it back into view.
            EnvDTE.OutputWindowPane pane = applicationObject.ToolWindows.OutputWindow.OutputWindowPanes.Add("Garbelio EDMX Tools Cleanup #" + _cleanupCount.ToString());
            applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
            pane.Activate();
            _cleanupCount++;


            try
            {
                if (!document.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
                {
                    pane.OutputString("The active document is not a ADO.NET Entity Data Model document.\r\n");
                    return;
                }

                if (document.ReadOnly)
                {
                    pane.OutputString("The active document is readonly.\r\n");
                    return;
                }

                String fileName = document.FullName;
                if (!document.Saved)
                {
                    // Pending edits are written so that the load below reads them.
                    document.Save(fileName);
                }

                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(fileName);
                EDMXVersionEnum edmxVersion = EDMXVersionEnum.Unknown;
                XmlNamespaceManager nsManager = EDMXUtils.GetNamespaceManager(xDoc, out edmxVersion);

                EnvDTE.ProjectItem projectItem = document.ProjectItem;
                // The editor is closed because the file is rewritten on disk; from here on the
                // method works only on xDoc.
                document.Close(document.Saved ? EnvDTE.vsSaveChanges.vsSaveChangesNo : EnvDTE.vsSaveChanges.vsSaveChangesYes);   // Close the file in VS - we're modifying everything on disk

                string @namespace = xDoc.DocumentElement.SelectSingleNode(@"edmx:Runtime/edmx:ConceptualModels/edm:Schema/@Namespace", nsManager).InnerText;

                pane.OutputString("Processing ADO.NET Entity Data Model...\r\n");
                pane.Activate();

                // This count is checked against the license level below.
                int entitySets = xDoc.DocumentElement.SelectNodes(@"edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityContainer/edm:EntitySet", nsManager).Count;

                License lic = License.GetLicense();
                int maxEntities = lic.LicenseLevel;
                // If the check fails, a license dialog is shown and the method returns in both
                // branches, so the model is processed only on a run that starts with a valid
                // license.
                if (!lic.IsValid() || !StrongName.VerifyStrongName())
                {
                    LicenseWindow lw = new LicenseWindow();
                    lw.ShowDialog();
                    lic = License.GetLicense();
                    if (!lic.IsValid())
                    {
                        pane.OutputString("Your license for the Garbelio EDMX Tools has expired, or has not been activated. Please visit http://www.toolvendor.example/edmxtools/ to update your license.\r\n\r\n");
                        maxEntities = 0;
                    }
                    else
                    {
                        maxEntities = lic.LicenseLevel;
                    }
                    return;
                }
                else
                {
                    // Example: level 20 with 25 entity sets prints the message and returns,
                    // leaving the file closed and unchanged.
                    if (entitySets > lic.LicenseLevel)
                    {
                        pane.OutputString("Your current license allows a maximum of " + maxEntities.ToString() + " entity sets per EDMX file to be processed by this add-in. Your model has " + entitySets.ToString() + " entities.\r\n");
                        pane.OutputString("Please visit http://www.toolvendor.example/dbmltools/ for details on the licensing options.\r\n");
                        return;
                    }
                }
                EDMXInconsistencyEditor editor = new EDMXInconsistencyEditor();
                editor.EDMXFile = xDoc;
                editor.Output = pane;
                editor.NameSpaceManager = nsManager;

                // The file is written only on OK; cancelling leaves the disk copy untouched.
                if (editor.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    xDoc.Save(fileName);
                }

                // The file is reopened whether the editor was confirmed or cancelled.
                Window edmxWindow = VSProject.OpenFile(applicationObject, projectItem, fileName);

                if (editor.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        VSProjectItem vsProjectItem = (VSProjectItem)edmxWindow.ProjectItem.Object;
                        // Regenerates code from the saved model. If this fails, the document is
                        // saved instead, and the failure is reported only if that save throws too.
                        vsProjectItem.RunCustomTool();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            edmxWindow.Document.Save(fileName);
                        }
                        catch
                        {
                            pane.OutputString("Code [re]-generation failed. " + ex.Message);
                        }
                    }
                    pane.OutputString("Completed EDMX Cleanup.\r\n");
                }
                else
                {
                    pane.OutputString("EDMX Cleanup was cancelled by the user.\r\n");
                }
 
            }
            catch (Exception ex)
            {
                pane.OutputString("Updating entity/member names failed due to exception: " + ex.ToString() + "\r\n");
            }
            finally
            {
                if (pane != null)
                {
                    applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
                    pane.Activate();
                }
            }
        }
    }
}
