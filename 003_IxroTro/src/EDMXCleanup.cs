/*
 * Cleans up an .edmx model open in the editor. It checks the document, saves any edits, loads the
 * file as XML, and closes the editor window. It then lets EDMXInconsistencyEditor change the XML
 * in memory, writes it back only on OK, reopens the file, and runs the project item's custom tool
 * to regenerate code. Progress and errors go to a new Output window pane for each run, and any
 * exception ends the run with a message there.
 */
using System;
using EnvDTE;
using EnvDTE80;
using System.Windows.Forms;
using System.Xml;

namespace IxroTro
{
    static class EDMXCleanup
    {
        /// <summary>
        /// Counts runs in this process so each run gets its own pane: "...Cleanup #1", then "#2",
        /// and so on.
        /// </summary>
        static int _cleanupCount = 1;

        public static void CleanupEDMX(DTE2 applicationObject, EnvDTE.Document document)
        {
            var outWin = applicationObject.ToolWindows.OutputWindow;
            var outputPane = outWin.OutputWindowPanes.Add("Garbelio EDMX Tools Cleanup #" + _cleanupCount.ToString());

            applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
            outputPane.Activate();
            _cleanupCount++;
            try
            {
                if (!document.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
                {
                    outputPane.OutputString("The active document is not a ADO.NET Entity Data Model document." + Environment.NewLine);
                    return;
                }

                if (document.ReadOnly)
                {
                    outputPane.OutputString("The active document is readonly." + Environment.NewLine);
                    return;
                }

                string filename = document.FullName;
                // Unsaved edits are written first, so the XML loaded from disk matches what the
                // user sees.
                if (!document.Saved)
                {
                    document.Save(filename);
                }
                var edmx = new XmlDocument();
                edmx.XmlResolver = null;
                edmx.Load(filename);

                var edmxVersion = EDMXVersionEnum.Unknown;
                var mgr = EDMXUtils.GetNamespaceManager(edmx, out edmxVersion);

                var projectItem = document.ProjectItem;
                // The editor window is closed before the file is rewritten. It saves only if the
                // document is still marked unsaved, and the project item is kept so the file can
                // be reopened below.
                document.Close(document.Saved ? vsSaveChanges.vsSaveChangesNo : vsSaveChanges.vsSaveChangesYes);
                var modelNamespace = edmx.DocumentElement.SelectSingleNode("edmx:Runtime/edmx:ConceptualModels/edm:Schema/@Namespace", mgr).InnerText;

                outputPane.OutputString("Processing ADO.NET Entity Data Model..." + Environment.NewLine);
                outputPane.Activate();

                int nameCount = edmx.DocumentElement.SelectNodes("edmx:Runtime/edmx:ConceptualModels/edm:Schema/edm:EntityContainer/edm:EntitySet", mgr).Count;

                var editor = new EDMXInconsistencyEditor();
                editor.EDMXFile = edmx;
                editor.Output = outputPane;
                editor.NameSpaceManager = mgr;

                // The dialog edits the XmlDocument directly. Only OK saves it; Cancel leaves the
                // file on disk as it was.
                if (editor.ShowDialog() == DialogResult.OK)
                {
                    edmx.Save(filename);
                }

                // The file is reopened whether or not the user confirmed, so the model is back in
                // the editor either way.
                var window = VSProject.OpenFile(applicationObject, projectItem, filename);

                if (editor.DialogResult == DialogResult.OK)
                {
                    try
                    {
                        var vsProjItem = (VSLangProj.VSProjectItem)window.ProjectItem.Object;
                        // Runs the custom tool so the generated code matches the saved model.
                        vsProjItem.RunCustomTool();
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            // If the custom tool fails, saving the reopened document is tried
                            // instead. The failure is reported only when that save also throws.
                            window.Document.Save(filename);
                        }
                        catch
                        {
                            outputPane.OutputString("Code [re]-generation failed. " + e.Message);
                        }
                    }
                    outputPane.OutputString("Completed EDMX Cleanup." + Environment.NewLine);
                }
                else
                {
                    outputPane.OutputString("EDMX Cleanup was cancelled by the user." + Environment.NewLine);
                }
            }
            catch (Exception e)
            {
                outputPane.OutputString("Updating entity/member names failed due to exception: " + e.ToString() + Environment.NewLine);
            }
            finally
            {
                if( outputPane != null)
                {
                    // The Output window and this pane are brought to the front again after the
                    // dialog and the reopened editor, on success and on failure alike.
                    applicationObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Activate();
                    outputPane.Activate();
                }
            }
        }
    }
}
