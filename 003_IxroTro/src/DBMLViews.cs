/*
 * Manages named layout views for a model file; the view list is serialized as XML to modelFile +
 * ".views". Each view owns a layout copy at modelFile + LayoutFileName, and the active view's copy
 * is what sits in modelFile + ".layout". Switching and refreshing follow the same sequence: save
 * the open document, close it, move layout files between the live file and the view copies, then
 * reopen the document in a finally block. Adding or editing a view goes through a settings dialog.
 * For views with entities of interest, MoveOutEntities rewrites the view's layout so that other
 * shapes are pushed aside and gaps are closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using EnvDTE;
using StatusBar = EnvDTE.StatusBar;
using EnvDTE80;
using System.Windows.Forms;
using System.Xml;

namespace IxroTro
{
    public class DBMLViews
    {
        /// <summary>
        /// Not stored in the XML. It is set by GetDBMLViews or GetDefaultViews to modelFile +
        /// ".views", and Save writes to it.
        /// </summary>
        [XmlIgnore]
        public string FileName { get; set; }

        /// <summary>
        /// Serialized list of views. When built by GetDefaultViews it starts with the "(Default)"
        /// view at Ordinal -1.
        /// </summary>
        public List<DBMLView> Views { get; set; }

        public DBMLViews() { Views = new List<DBMLView>(); }

        /// <summary>
        /// A missing views file gives a fresh default view set. A views file that cannot be read
        /// or parsed gives null rather than raising, so that no view set is saved over it.
        /// </summary>
        internal static DBMLViews GetDBMLViews(string modelFile, ProjectItem projectItem)
        {
            var viewFile = modelFile + ".views";
            try
            {
                if (new FileInfo(viewFile).Exists)
                {
                    var viewSerializer = new XmlSerializer(typeof(DBMLViews));
                    var viewStream = new FileStream(viewFile, FileMode.Open, FileAccess.Read);
                    var dbmlViews = (DBMLViews)viewSerializer.Deserialize(viewStream);
                    viewStream.Close();
                    // The path is not part of the serialized data, so it is restored from the file
                    // that was just read.
                    dbmlViews.FileName = viewFile;
                    return dbmlViews;
                }
                else
                {
                    return GetDefaultViews(modelFile, projectItem);
                }
            }
            catch
            {
                return null;
            }
        }

        internal static DBMLViews GetDefaultViews(string modelFile, ProjectItem projectItem)
        {
            var viewFile = modelFile + ".views";
            var dbmlViews = new DBMLViews() { FileName = viewFile };
            // Only the suffix is kept here; the default view's layout therefore lives at modelFile
            // + ".views_def.layout".
            var viewLayoutFileName = ".views_def.layout";
            // Ordinal -1 makes GetViewNames list this view first, ahead of added views, which take
            // Ordinal = Views.Count when created. EditViewDialog refuses to edit any view with
            // Ordinal -1.
            dbmlViews.Views.Add(new DBMLView() { LayoutFileName = viewLayoutFileName, Selected = true, ViewName = "(Default)", Ordinal = -1 });

            // Check to see if the default view layout file needs to be copied.
            try
            {
                // Reusing the variable for the full path does not affect the view entry, which
                // already holds the suffix string.
                viewLayoutFileName = modelFile + viewLayoutFileName;
                // Copies only when no default-layout copy exists yet and the live .layout is a
                // genuine designer diagram. An existing copy is never overwritten here.
                if (!System.IO.File.Exists(viewLayoutFileName) && IsLayoutFile(modelFile + ".layout"))
                {
                    // MakeFileWriteable returns the attributes, and these are handed back to
                    // SetAttributes once the copy is written.
                    var writeFileAttributes = viewLayoutFileName.MakeFileWriteable();
                    System.IO.File.Copy(modelFile + ".layout", viewLayoutFileName);
                    viewLayoutFileName.SetAttributes(writeFileAttributes);
                    if (projectItem != null && projectItem.ProjectItems != null)
                    {
                        VSProject.AddRelatedFile(projectItem, viewLayoutFileName);
                    }
                }
            }
            catch
            {
            }
            // Any failure in the copy block is swallowed; the view set is still returned, even if
            // the default view has no layout copy on disk.
            return dbmlViews;
        }

        /// <summary>
        /// Reads the start of the XML and checks nine nodes at most. The counter starts at 1 and
        /// the loop stops once it reaches 10. Returns true only if one of those nodes has the local
        /// name "ordesignerObjectsDiagram". A missing file or any read or parse error gives false.
        /// </summary>
        private static bool IsLayoutFile(string layoutFile)
        {
            if (System.IO.File.Exists(layoutFile))
            {
                FileStream stream = null;
                try
                {
                    stream = new FileStream(layoutFile, FileMode.Open, FileAccess.Read);
                    var reader = XmlReader.Create(stream);
                    var i = 1;
                    while (reader.Read() && i < 10)
                    {
                        if (reader.LocalName == "ordesignerObjectsDiagram")
                        {
                            reader.Close();
                            return true;
                        }
                        i++;
                    }
                    reader.Close();
                    return false;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
            }
            return false;
        }

        public void Save(ProjectItem projectItem)
        {
            var writeFileAttributes = FileName.MakeFileWriteable();
            var viewSerializer = new XmlSerializer(typeof(DBMLViews));
            // FileMode.Create replaces any existing views file completely.
            var viewStream = new FileStream(FileName, FileMode.Create, FileAccess.Write);
            viewSerializer.Serialize(viewStream, this);
            viewStream.Flush();
            viewStream.Close();
            FileName.SetAttributes(writeFileAttributes);
            // The views file is registered as a related project file only when a project item with
            // a child collection is available.
            if (projectItem != null && projectItem.ProjectItems != null)
            {
                VSProject.AddRelatedFile(projectItem, FileName);
            }
        }

        internal string[] GetViewNames()
        {
            // Sorted by Ordinal, so the default view (-1) comes first, followed by added views in
            // the order they were created.
            return Views.OrderBy(view => view.Ordinal).Select(view => view.ViewName).ToArray();
        }

        internal string GetSelectedViewName()
        {
            // Null when no view is marked selected; if several are selected, the first in list
            // order is used.
            return Views.Where(view => view.Selected).Select(view => view.ViewName).FirstOrDefault();
        }

        internal DBMLView GetSelectedView()
        {
            return Views.Where(view => view.Selected).FirstOrDefault();
        }

        internal DBMLView GetViewByName(string viewName)
        {
            // Exact, case-sensitive match on the name; returns null when no view has that name.
            return Views.Where(view => view.ViewName == viewName).FirstOrDefault();
        }

        /// <summary>
        /// Returns true without touching any file if viewName is already selected. Otherwise it
        /// stores the live layout into the outgoing view's file, copies the incoming view's file
        /// over the live layout, and saves the views file. The document is reopened in finally.
        /// Failures come back as false, with errorMessage holding the outermost exception's
        /// message.
        /// </summary>
        internal bool SwitchView(string viewName, Document document, StatusBar statusBar, out string errorMessage)
        {
            var didNavigationSucceed = false;
            errorMessage = null;

            if (statusBar != null) statusBar.SetProgress(true, "Switching view...", 0, 100);
            ProjectItem docProjItem = null;
            string modelFile = null;
            try
            {
                var currentView = GetSelectedView();
                modelFile = document.FullName;
                if (currentView == null || currentView.ViewName != viewName)
                {
                    if (statusBar != null) statusBar.SetProgress(true, "Saving current view...", 10, 100);
                    System.IO.FileAttributes? writeFileAttributes = null;
                    // The document is closed below with vsSaveChangesNo, so unsaved model edits
                    // would be lost if they were not saved here first.
                    if (!document.Saved)
                    {
                        writeFileAttributes = modelFile.MakeFileWriteable();
                        document.Save(modelFile);
                        modelFile.SetAttributes(writeFileAttributes);
                    }
                    if (statusBar != null) statusBar.SetProgress(true, "Switching view...", 20, 100);
                    // Captured before Close. The finally block reopens the document only when this
                    // is set, so earlier failures leave the document open rather than trying to
                    // reopen it.
                    docProjItem = document.ProjectItem;
                    document.Close(vsSaveChanges.vsSaveChangesNo);
                    if (currentView != null)
                    {
                        // Save Current Layout
                        try
                        {
                            var currentViewLayoutFile = modelFile + currentView.LayoutFileName;
                            writeFileAttributes = currentViewLayoutFile.MakeFileWriteable();
                            // Overwrites the outgoing view's copy with the live layout, so shape
                            // moves made while that view was active are kept.
                            System.IO.File.Copy(modelFile + ".layout", currentViewLayoutFile, true);
                            currentViewLayoutFile.SetAttributes(writeFileAttributes);
                            // The outgoing view is deselected only after its layout was copied
                            // successfully.
                            currentView.Selected = false;
                            if (docProjItem != null && docProjItem.ProjectItems != null)
                            {
                                VSProject.AddRelatedFile(docProjItem, currentViewLayoutFile);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            throw new System.Exception("Couldn't save the current view layout.", ex);
                        }
                    }
                    if (statusBar != null) statusBar.SetProgress(true, statusBar.Text, 50, 100);
                    // Load New Layout
                    try
                    {
                        // An unknown viewName gives null here. The resulting exception is wrapped
                        // by the catch below, and its text becomes errorMessage.
                        currentView = GetViewByName(viewName);
                        currentView.Selected = true;
                        var globalLayoutFile = modelFile + ".layout";
                        writeFileAttributes = globalLayoutFile.MakeFileWriteable();
                        System.IO.File.Copy(modelFile + currentView.LayoutFileName, globalLayoutFile, true);
                        globalLayoutFile.SetAttributes(writeFileAttributes);
                    }
                    catch (System.Exception ex)
                    {
                        throw new System.Exception("Couldn't read the selected [new] view layout.", ex);
                    }
                    // Save
                    Save(docProjItem);
                    if (statusBar != null) statusBar.SetProgress(true, statusBar.Text, 90, 100);
                }
                didNavigationSucceed = true;
            }
            catch (System.Exception ex)
            {
                didNavigationSucceed = false;
                errorMessage = ex.Message;
            }
            finally
            {
                // Runs on both success and failure, so the model is reopened whether or not the
                // switch completed.
                if (docProjItem != null)
                    VSProject.OpenFile((DTE2)document.DTE, docProjItem, modelFile);
                if (statusBar != null) statusBar.SetProgress(false, string.Empty, 100, 100);
            }
            return didNavigationSucceed;
        }

        /// <summary>
        /// Refreshes the selected view. It saves the document, copies the live layout into the
        /// view's file, re-runs MoveOutEntities on that file when the view has entities of
        /// interest, closes the document, copies the file back over the live layout, and reopens
        /// the document. Every exception is swallowed and gives false. If no view is selected, the
        /// failure happens before the document is closed, so the document stays open.
        /// </summary>
        internal bool RearrangeCurrentViewLayout(DTE2 applicationObject, Document document)
        {
            var didNavigationSucceed = false;

            var statusBar = applicationObject.StatusBar;
            if (statusBar != null) statusBar.SetProgress(true, "Refreshing view...", 0, 100);
            ProjectItem docProjItem = null;
            string modelFile = null;
            try
            {
                var currentView = GetSelectedView();
                modelFile = document.FullName;
                if (statusBar != null) statusBar.SetProgress(true, "Saving current view...", 10, 100);
                System.IO.FileAttributes? writeFileAttributes = null;
                if (!document.Saved)
                {
                    writeFileAttributes = modelFile.MakeFileWriteable();
                    document.Save(modelFile);
                    modelFile.SetAttributes(writeFileAttributes);
                }
                if (statusBar != null) statusBar.SetProgress(true, "Switching view...", 20, 100);
                // If there is no live layout, the view's existing copy is used unchanged as the
                // source.
                if (System.IO.File.Exists(modelFile + ".layout"))
                {
                    var currentViewLayoutFile = modelFile + currentView.LayoutFileName;
                    writeFileAttributes = currentViewLayoutFile.MakeFileWriteable();
                    System.IO.File.Copy(modelFile + ".layout", currentViewLayoutFile, true);
                    currentViewLayoutFile.SetAttributes(writeFileAttributes);
                }
                if (currentView.EntitiesOfInterest.Count > 0)
                {
                    // The view's copy is rewritten while the document is still open. The live
                    // .layout is only overwritten after the close below, and reopening in finally
                    // then loads the rewritten layout.
                    MoveOutEntities(modelFile + currentView.LayoutFileName, currentView.EntitiesOfInterest);
                }
                docProjItem = document.ProjectItem;
                document.Close(vsSaveChanges.vsSaveChangesNo);
                if (statusBar != null) statusBar.SetProgress(true, statusBar.Text, 50, 100);
                // Load New Layout
                try
                {
                    currentView.Selected = true;
                    writeFileAttributes = (modelFile + ".layout").MakeFileWriteable();
                    System.IO.File.Copy(modelFile + currentView.LayoutFileName, modelFile + ".layout", true);
                    (modelFile + ".layout").SetAttributes(writeFileAttributes);
                }
                catch (System.Exception ex)
                {
                    throw new System.Exception("Couldn't read the selected [new] view layout.", ex);
                }
                if (statusBar != null) statusBar.SetProgress(true, statusBar.Text, 90, 100);
                didNavigationSucceed = true;
            }
            catch (System.Exception ex)
            {
                didNavigationSucceed = false;
                var tempMsg = ex.Message;
            }
            finally
            {
                if (docProjItem != null)
                    VSProject.OpenFile(applicationObject, docProjItem, modelFile);
                if (statusBar != null) statusBar.SetProgress(false, string.Empty, 100, 100);
            }
            return didNavigationSucceed;
        }

        /// <summary>
        /// Shapes not of interest that lie at X &lt; 100 are shifted right by 100 (for example, X 3
        /// becomes 103). Their compartments shift with them and their connectors are removed;
        /// shapes at X ≥ 100 stay put. Shapes of interest are indexed by X and by Y, and
        /// ReduceWhitespace then closes the gaps in each order. The file is saved only if something
        /// moved. Any error is shown in a message box, and the file is left as it was because
        /// saving is the last step.
        /// </summary>
        private void MoveOutEntities(string layoutFileName, List<string> entitiesOfInterest)
        {
            var movedShapesAroundXAxis = new SortedDictionary<decimal, XmlElement>();
            var movedShapesAroundYAxis = new SortedDictionary<decimal, XmlElement>();

            XmlDocument doc = null;

            try
            {
                doc = new XmlDocument();
                // With a null resolver, no external resources referenced by the layout XML are
                // fetched while it loads.
                doc.XmlResolver = null;
                doc.Load(layoutFileName);
                bool layoutUpdated = false;

                foreach (XmlElement classShape in doc.DocumentElement.SelectNodes("//classShape"))
                {
                    var classShapeBounds = new DBMLLayout.ShapeBounds(classShape.GetAttribute("absoluteBounds"));
                    var classShapeID = classShape.GetAttribute("Id");
                    var dataClassMoniker = (XmlElement)classShape.SelectSingleNode("DataClassMoniker");
                    if (dataClassMoniker != null)
                    {
                        var dataClassName = dataClassMoniker.GetAttribute("Name");
                        // Moniker names may carry a path-like prefix; only the part after the last
                        // '/' is compared with the entity names.
                        if (dataClassName.Contains("/"))
                            dataClassName = dataClassName.Substring(dataClassName.LastIndexOf("/") + 1);

                        if (!entitiesOfInterest.Contains(dataClassName))
                        {
                            if (classShapeBounds.X < 100)
                            {
                                classShapeBounds.X = classShapeBounds.X + 100;
                                classShape.SetAttribute("absoluteBounds", classShapeBounds.GetBoundsString());
                                layoutUpdated = true;

                                foreach (XmlElement childElement in classShape.SelectNodes("nestedChildShapes/elementListCompartment"))
                                {
                                    classShapeBounds = new DBMLLayout.ShapeBounds(childElement.GetAttribute("absoluteBounds"));
                                    classShapeBounds.X = classShapeBounds.X + 100;
                                    childElement.SetAttribute("absoluteBounds", classShapeBounds.GetBoundsString());
                                }

                                foreach (XmlElement connectorNode in doc.DocumentElement.SelectNodes("//associationConnector[nodes/classShapeMoniker/@Id='" + classShapeID + "']"))
                                {
                                    connectorNode.ParentNode.RemoveChild(connectorNode);
                                }
                            }
                        }
                        else
                        {
                            var sortKey = classShapeBounds.X;
                            // SortedDictionary needs unique keys, so shapes sharing a coordinate
                            // are nudged by 0.01. For example, two shapes at X 2.5 get keys 2.5
                            // and 2.51, and both keep their place in the ordering.
                            while (movedShapesAroundXAxis.ContainsKey(sortKey))
                                sortKey += 0.01m;
                            movedShapesAroundXAxis.Add(sortKey, classShape);

                            sortKey = classShapeBounds.Y;
                            while (movedShapesAroundYAxis.ContainsKey(sortKey))
                                sortKey += 0.01m;
                            movedShapesAroundYAxis.Add(sortKey, classShape);
                        }
                    }
                }

                // Both passes run even if the first one reports a change; |= only accumulates the
                // result.
                layoutUpdated |= ReduceWhitespace(movedShapesAroundXAxis, true);
                layoutUpdated |= ReduceWhitespace(movedShapesAroundYAxis, false);

                if (layoutUpdated)
                {
                    var fileAttrs = layoutFileName.MakeFileWriteable();
                    doc.Save(layoutFileName);
                    layoutFileName.SetAttributes(fileAttrs);
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Unable to move entity shapes.\r\n\r\n" + ex.Message, AddinSettings.Settings.AppName);
            }
        }

        /// <summary>
        /// Walks the shapes in ascending key order, passing a running total of removed gap to each
        /// shape, so every shape moves by the sum of all gaps found before it. The previous bounds
        /// come from the attribute as read before this shape was moved, so gaps are measured in
        /// original coordinates. Returns true only if some gap was removed.
        /// </summary>
        private bool ReduceWhitespace(SortedDictionary<decimal, XmlElement> classShapePositions, bool horizontal)
        {
            decimal accumulatedReduction = 0;
            // Fixed sentinel bounds, so the first shape is measured against something rather than
            // nothing.
            var previousBounds = new DBMLLayout.ShapeBounds(-1, -1, 0.5m, 0.5m);
            foreach (var classShape in classShapePositions.Values)
            {
                var boundsAttribute = classShape.GetAttribute("absoluteBounds");
                if (horizontal)
                {
                    accumulatedReduction = ReduceHorizontalWhitespace(accumulatedReduction, classShape, new DBMLLayout.ShapeBounds(boundsAttribute), previousBounds);
                }
                else
                {
                    accumulatedReduction = ReduceVerticalWhitespace(accumulatedReduction, classShape, new DBMLLayout.ShapeBounds(boundsAttribute), previousBounds);
                }
                previousBounds = new DBMLLayout.ShapeBounds(boundsAttribute);
            }
            if (accumulatedReduction > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A gap exists when the current top lies more than 0.01 below the previous shape's bottom.
        /// With no earlier reduction, a previous shape at Y 1 with Height 2 and a current shape at
        /// Y 5 give 5 − 3.01 = 1.99, so the current shape moves up to Y 3.01.
        /// </summary>
        private decimal ReduceVerticalWhitespace(decimal accumulatedReduction, XmlElement classShape, DBMLLayout.ShapeBounds currentBounds, DBMLLayout.ShapeBounds previousBounds)
        {
            var classShapeID = classShape.GetAttribute("Id");
            if (previousBounds != null)
            {
                if ((previousBounds.Y + previousBounds.Height) + 0.01m < currentBounds.Y)
                {
                    accumulatedReduction += currentBounds.Y - ((previousBounds.Y + previousBounds.Height) + 0.01m);
                }
            }
            // Once any gap has been found, every later shape moves, even one with no gap of its
            // own. Moved shapes lose their connectors.
            if (accumulatedReduction > 0)
            {
                currentBounds.Y = currentBounds.Y - accumulatedReduction;
                classShape.SetAttribute("absoluteBounds", currentBounds.GetBoundsString());

                foreach (XmlElement childElement in classShape.SelectNodes("nestedChildShapes/elementListCompartment"))
                {
                    var childBounds = new DBMLLayout.ShapeBounds(childElement.GetAttribute("absoluteBounds"));
                    childBounds.Y = childBounds.Y - accumulatedReduction;
                    childElement.SetAttribute("absoluteBounds", childBounds.GetBoundsString());
                }

                RemoveConnectors(classShape.OwnerDocument, classShapeID);
            }
            return accumulatedReduction;
        }

        /// <summary>
        /// The horizontal threshold is the previous X plus 1.6 times its Width. With no earlier
        /// reduction, a previous shape at X 1 with Width 2 gives 4.2, so a shape at X 6 gains 1.8
        /// and moves to X 4.2.
        /// </summary>
        private decimal ReduceHorizontalWhitespace(decimal accumulatedReduction, XmlElement classShape, DBMLLayout.ShapeBounds currentBounds, DBMLLayout.ShapeBounds previousBounds)
        {
            var classShapeID = classShape.GetAttribute("Id");
            if (previousBounds != null)
            {
                if ((previousBounds.X) + (previousBounds.Width * 1.6m) < currentBounds.X)
                {
                    accumulatedReduction += (currentBounds.X) - ((previousBounds.X) + (previousBounds.Width * 1.6m));
                }
            }
            if (accumulatedReduction > 0)
            {
                currentBounds.X = currentBounds.X - accumulatedReduction;
                classShape.SetAttribute("absoluteBounds", currentBounds.GetBoundsString());

                foreach (XmlElement childElement in classShape.SelectNodes("nestedChildShapes/elementListCompartment"))
                {
                    var childBounds = new DBMLLayout.ShapeBounds(childElement.GetAttribute("absoluteBounds"));
                    childBounds.X = childBounds.X - accumulatedReduction;
                    childElement.SetAttribute("absoluteBounds", childBounds.GetBoundsString());
                }

                RemoveConnectors(classShape.OwnerDocument, classShapeID);
            }
            return accumulatedReduction;
        }

        /// <summary>
        /// Deletes every association connector whose node list refers to the given shape Id.
        /// </summary>
        private void RemoveConnectors(XmlDocument layoutDocument, string classShapeID)
        {
            foreach (XmlElement connectorNode in layoutDocument.DocumentElement.SelectNodes("//associationConnector[nodes/classShapeMoniker/@Id='" + classShapeID + "']"))
            {
                connectorNode.ParentNode.RemoveChild(connectorNode);
            }
        }

        /// <summary>
        /// Views with Ordinal -1 (the default view) are refused. For other views the views file is
        /// saved whatever the dialog returns, because the dialog edits the view object directly.
        /// </summary>
        internal void EditViewDialog(DTE2 _applicationObject, Document document)
        {
            var currentView = GetSelectedView();
            if (currentView.Ordinal > -1)
            {
                ShowViewDialog(document, currentView);
                Save(document != null && document.ProjectItem != null ? document.ProjectItem : null);
            }
            else
            {
                MessageBox.Show("The default view can not be modified.", AddinSettings.Settings.AppName);
            }
        }

        internal void AddViewDialog(DTE2 _applicationObject, Document document)
        {
            // With the default view and one added view present (Count 2), this gives Ordinal 2,
            // "New View 2" and the suffix ".views_002.layout".
            var newDBMLView = new DBMLView()
            {
                Ordinal = Views.Count,
                ViewName = "New View " + Views.Count.ToString(),
                LayoutFileName = ".views_" + Views.Count.ToString("000") + ".layout"
            };
            // The view is added and saved only if the dialog ends with OK; the new view is not
            // made the selected view.
            if (ShowViewDialog(document, newDBMLView))
            {
                // Add View
                Views.Add(newDBMLView);
                Save(document.ProjectItem);
                // Copy Layout
                try
                {
                    var modelFile = document.FullName;
                    var sourceLayoutFile = modelFile + GetSelectedView().LayoutFileName;
                    // Seeds the new layout from the selected view's copy when it is a valid
                    // diagram, and from the live .layout otherwise.
                    if (!System.IO.File.Exists(sourceLayoutFile) || !IsLayoutFile(sourceLayoutFile))
                    {
                        sourceLayoutFile = modelFile + ".layout";
                    }
                    var destinationLayoutFile = modelFile + newDBMLView.LayoutFileName;
                    var writeFileAttributes = destinationLayoutFile.MakeFileWriteable();
                    // Copy without overwrite throws if the destination already exists. This and
                    // any other failure here are ignored, and the new view keeps no layout copy of
                    // its own.
                    System.IO.File.Copy(sourceLayoutFile, destinationLayoutFile);
                    destinationLayoutFile.SetAttributes(writeFileAttributes);
                    if (document != null && document.ProjectItem != null && document.ProjectItem.ProjectItems != null)
                    {
                        VSProject.AddRelatedFile(document.ProjectItem, destinationLayoutFile);
                    }
                }
                catch
                {
                    // ignore... non critical error.
                }
                // Move classes
                if (newDBMLView.EntitiesOfInterest.Count > 0)
                {
                    // Runs only after the copy step, so it edits the newly created layout file
                    // when the copy succeeded.
                    MoveOutEntities(document.FullName + newDBMLView.LayoutFileName, newDBMLView.EntitiesOfInterest);
                }
            }
        }

        /// <summary>
        /// Saves the document first so that LoadDBMLFile reads the current model. The settings form
        /// receives the parsed DBML, its namespace manager and the view object to edit. Returns
        /// true only on DialogResult.OK.
        /// </summary>
        private bool ShowViewDialog(Document document, DBMLView dbmlView)
        {
            // Save First
            var modelFile = document.FullName;
            if (!document.Saved)
            {
                var writeFileAttributes = modelFile.MakeFileWriteable();
                document.Save(modelFile);
                modelFile.SetAttributes(writeFileAttributes);
            }
            // Get Model
            XmlNamespaceManager nsmgr = null;
            var dbmlXML = DBMLFile.LoadDBMLFile(modelFile, out nsmgr);
            // Configure settings form
            var vSettings = new DBMLViewSettings()
            {
                DBMLFile = dbmlXML, 
                NameSpaceManager = nsmgr, 
                DBMLView = dbmlView
            };
            if (vSettings.ShowDialog() == DialogResult.OK)
            {
                return true;
            }
            return false;
        }
    }
}
