/*
 * Keeps named layout views of a DBML diagram in an XML file named after the model file plus
 * ".views"; each view owns a layout copy whose path is the model path plus the view's
 * LayoutFileName suffix. GetDBMLViews loads that file or, on any failure, builds a one-view
 * default list. SwitchView and RearrangeCurrentViewLayout save and close the open document, copy
 * layout files between the live ".layout" file and the view copies, then reopen it.
 * MoveOutEntities rewrites a layout copy so shapes outside a view's entity list shift right and
 * the remaining shapes are packed together. Each file write is wrapped in a
 * MakeFileWriteable/SetAttributes pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using System.Windows.Forms;

using EnvDTE;
using EnvDTE80;

namespace DradeTec
{
  /// <summary>
  /// Root object for XmlSerializer; only Views is persisted because FileName is ignored. The first
  /// view marked Selected is treated as the current one.
  /// </summary>
  public class DBMLViews
  {
    public DBMLViews()
    {
      this.Views = new List<DBMLView>();
    }

    /// <summary>
    /// Any read or parse error falls back to the default list instead of throwing, and the next
    /// Save overwrites the file. FileName is set after loading because it is not stored.
    /// </summary>
    internal static DBMLViews GetDBMLViews(string modelFile, ProjectItem projectItem)
    {
      string viewsFile = modelFile + ".views";

      try
      {
        if (new FileInfo(viewsFile).Exists)
        {
          XmlSerializer _serializer = new XmlSerializer(typeof(DBMLViews));
          FileStream _reader = new FileStream(viewsFile, FileMode.Open, FileAccess.Read);

          DBMLViews views = (DBMLViews)_serializer.Deserialize(_reader);
          _reader.Close();
          views.FileName = viewsFile;

          return views;
        }
        else
        {
          return GetDefaultViews(modelFile, projectItem);
        }
      }
      catch
      {
        return GetDefaultViews(modelFile, projectItem);
      }
    }

    /// <summary>
    /// The default view uses Ordinal -1, which EditViewDialog uses to refuse edits, and the suffix
    /// ".views_def.layout". When that copy is missing but the model's ".layout" file looks like a
    /// designer layout, it is seeded from it and added to the project. Errors there are ignored, so
    /// a list is always returned.
    /// </summary>
    internal static DBMLViews GetDefaultViews(string modelFile, ProjectItem projectItem)
    {
      string viewsFile = modelFile + ".views";
      DBMLViews views = new DBMLViews() { FileName = viewsFile };

      string layoutFileName = ".views_def.layout";
      views.Views.Add(new DBMLView() { LayoutFileName = layoutFileName, Selected = true, ViewName = "(Default)", Ordinal=-1 });

      try
      {
        // From here layoutFileName is a full path; the view object keeps only the suffix.
        layoutFileName = modelFile + layoutFileName;
        if (!File.Exists(layoutFileName) && IsLayoutFile(modelFile + ".layout"))
        {
          FileAttributes? _fileAttributes = layoutFileName.MakeFileWriteable();
          File.Copy(modelFile + ".layout", layoutFileName);
          layoutFileName.SetAttributes(_fileAttributes);

          if (projectItem != null && projectItem.ProjectItems != null)
            projectItem.ProjectItems.AddFromFile(layoutFileName);
        }
      }
      catch
      {
      }

      return views;
    }

    /// <summary>
    /// Only the first nine nodes read are checked for an element named ordesignerObjectsDiagram, so
    /// the marker must sit near the top. A missing file, unreadable XML or a later marker gives
    /// false.
    /// </summary>
    private static bool IsLayoutFile(string layoutFile)
    {
      if (File.Exists(layoutFile))
      {
        FileStream _reader = null;

        try
        {
          _reader = new FileStream(layoutFile, FileMode.Open, FileAccess.Read);
          XmlReader _documentReader = XmlReader.Create(_reader);

          int i=1;
          while (_documentReader.Read() && (i<10))
          {
            i++;
            if (_documentReader.LocalName == "ordesignerObjectsDiagram")
            { // Found designer header row...
              _documentReader.Close();
              return true;
            }
          }
          _documentReader.Close();
          return false;
        }
        catch
        {
          return false;
        }
        finally
        {
          if (_reader != null)
            _reader.Close();
        }
      }
      else
        return false;
    }

    /// <summary>
    /// FileMode.Create truncates any existing file, so the whole list is rewritten each time. The
    /// file is then added to the project item when one is given.
    /// </summary>
    public void Save(ProjectItem projectItem)
    {
      FileAttributes? _fileAttributes = this.FileName.MakeFileWriteable();

      XmlSerializer _serializer = new XmlSerializer(typeof(DBMLViews));
      FileStream _writer = new FileStream(this.FileName, FileMode.Create, FileAccess.Write);
      _serializer.Serialize(_writer, this);
      _writer.Flush();
      _writer.Close();

      this.FileName.SetAttributes(_fileAttributes);

      if (projectItem != null && projectItem.ProjectItems != null)
        projectItem.ProjectItems.AddFromFile(this.FileName);
    }

    [XmlIgnoreAttribute()]
    public string FileName { get; set; }
    public List<DBMLView> Views { get; set; }

    /// <summary>
    /// Names come in Ordinal order, so the default view (-1) is first. Without a valid license only
    /// that first name is returned; with a level below 500 and more than five views, only the first
    /// five.
    /// </summary>
    internal string[] GetViewNames()
    {
      IEnumerable<string> viewNames = from view in Views
                                      orderby view.Ordinal
                                      select view.ViewName;

      License license = License.GetLicense();
      if (!license.IsValid())
        viewNames = viewNames.Take(1);
      else if (license.LicenseLevel < 500 && this.Views.Count > 5)
        viewNames = viewNames.Take(5);

      return viewNames.ToArray();
    }

    /// <summary>
    /// Returns null when no view is selected; with several selected, the first in list order wins.
    /// </summary>
    internal string GetSelectedViewName()
    {
      return (from view in this.Views
              where view.Selected == true
              select view.ViewName).FirstOrDefault();
    }

    internal DBMLView GetSelectedView()
    {
      return (from view in this.Views
              where view.Selected == true
              select view).FirstOrDefault();
    }

    /// <summary>
    /// The name match is exact and case-sensitive, and the result is null when no view has that
    /// name.
    /// </summary>
    internal DBMLView GetViewByName(string viewName)
    {
      return (from view in this.Views
              where view.ViewName == viewName
              select view).FirstOrDefault();
    }

    /// <summary>
    /// Steps in order: save the document if dirty, then close it without saving. Copy the live
    /// .layout into the old view's file, then copy the new view's file over the live .layout, and
    /// save the .views file. Finally reopen the document, even after an error. Returns false with
    /// errorMessage set on failure; asking for the already selected view only reopens the document.
    /// </summary>
    internal bool SwitchView(string viewName, Document document, StatusBar statusBar, out string errorMessage)
    {
      bool result = false;
      errorMessage = null;

      if (statusBar != null)
        statusBar.SetProgress(true, "Switching view...", 0, 100);

      ProjectItem newProjectItem = null;

      try
      {
        DBMLView oldView = GetSelectedView();
        string docFullName = document.FullName;

        // With no selected view the save-back step is skipped and only the new layout is loaded.
        if (oldView == null || oldView.ViewName != viewName)
        {
          if (statusBar != null)
            statusBar.SetProgress(true, "Saving current view...", 10, 100);

          FileAttributes? _fileAttributes = null;
          if (!document.Saved)
          { // DBML is saved before changing view (because the add-in doesn't know when the user started messing with the file).
            _fileAttributes = docFullName.MakeFileWriteable();
            document.Save(docFullName);
            docFullName.SetAttributes(_fileAttributes);
          }

          if (statusBar != null)
            statusBar.SetProgress(true, "Switching view...", 20, 100);

          newProjectItem = document.ProjectItem;
          document.Close(vsSaveChanges.vsSaveChangesNo);

          if (oldView != null)
          {
            try
            { // We can only save the current (preswitch) view if we know the designer file name of said view:
              string srcFile = docFullName + oldView.LayoutFileName;
              _fileAttributes = srcFile.MakeFileWriteable();
              File.Copy(docFullName + ".layout", srcFile, true);
              srcFile.SetAttributes(_fileAttributes);

              oldView.Selected = false;

              if (newProjectItem != null && newProjectItem.ProjectItems != null)
                newProjectItem.ProjectItems.AddFromFile(srcFile);
            }
            catch (Exception ex)
            {
              // The wrapped message names the failed step and becomes errorMessage in the outer
              // catch. If the copy failed, the old view stays Selected.
              throw new Exception("Couldn't save the current view layout.", ex);
            }
          }

          if (statusBar != null)
            statusBar.SetProgress(true, statusBar.Text, 50, 100);

          try
          { // read the layout of the new view
            // An unknown viewName leaves newView null, and the resulting exception is reported as
            // this read failure.
            DBMLView newView = GetViewByName(viewName);
            newView.Selected = true;

            string destinationFile = docFullName + ".layout";
            _fileAttributes = destinationFile.MakeFileWriteable();
            File.Copy(docFullName + newView.LayoutFileName, destinationFile, true);
            destinationFile.SetAttributes(_fileAttributes);
          }
          catch (Exception ex)
          {
            throw new Exception("Couldn't read the selected [new] view layout.", ex);
          }

          this.Save(newProjectItem);

          if (statusBar != null)
            statusBar.SetProgress(true, statusBar.Text, 90, 100);
        }

        // finally!!!
        result = true;
      }
      catch (Exception ex)
      {
        result = false;
        errorMessage = ex.Message;
      }
      finally
      {
        // newProjectItem is assigned just before the close, so a failure before that point leaves
        // the document open and skips reopening it.
        if (newProjectItem != null)
          VSProject.OpenFile((DTE2)document.DTE, newProjectItem, document.FullName);

        if (statusBar != null)
          statusBar.SetProgress(false, string.Empty, 100, 100);
      }

      return result;
    }

    /// <summary>
    /// Reapplies the selected view's entity filter. Unlike SwitchView, it first edits the view's
    /// own layout copy with MoveOutEntities and then copies that over the live .layout. It does not
    /// save the live layout back or rewrite the .views file. Failures only yield false. With no
    /// selected view, the oldView access throws before the document is closed, so it stays open.
    /// </summary>
    internal bool RearrangeCurrentViewLayout(DTE2 applicationObject, Document document)
    {
      bool result = false;

      StatusBar statusBar = applicationObject.StatusBar;
      if (statusBar != null)
        statusBar.SetProgress(true, "Refreshing view...", 0, 100);

      ProjectItem newProjectItem = null;

      try
      {
        DBMLView oldView = GetSelectedView();
        string docFullName = document.FullName;

        if (statusBar != null)
          statusBar.SetProgress(true, "Saving current view...", 10, 100);

        FileAttributes? _fileAttributes = null;
        if (!document.Saved)
        { // DBML is saved before changing view (because the add-in doesn't know when the user started messing with the file).
          _fileAttributes = docFullName.MakeFileWriteable();
          document.Save(docFullName);
          docFullName.SetAttributes(_fileAttributes);
        }

        if (statusBar != null)
          statusBar.SetProgress(true, "Switching view...", 20, 100);

        if (oldView.EntitiesOfInterest.Count > 0)
          MoveOutEntities(docFullName + oldView.LayoutFileName, oldView.EntitiesOfInterest);

        newProjectItem = document.ProjectItem;
        document.Close(vsSaveChanges.vsSaveChangesNo);

        if (statusBar != null)
          statusBar.SetProgress(true, statusBar.Text, 50, 100);

        try
        { // copy the new view .layout file
          oldView.Selected = true;

          string destinationFile = docFullName + ".layout";
          _fileAttributes = destinationFile.MakeFileWriteable();
          File.Copy(docFullName + oldView.LayoutFileName, destinationFile, true);
          destinationFile.SetAttributes(_fileAttributes);
        }
        catch (Exception ex)
        {
          throw new Exception("Couldn't read the selected [new] view layout.", ex);
        }

        if (statusBar != null)
          statusBar.SetProgress(true, statusBar.Text, 90, 100);

        // finally!!!
        result = true;
      }
      catch (Exception ex)
      {
        result = false;
        string message = ex.Message;
      }
      finally
      {
        if (newProjectItem != null)
          VSProject.OpenFile(applicationObject, newProjectItem, document.FullName);

        if (statusBar != null)
          statusBar.SetProgress(false, string.Empty, 100, 100);
      }

      return result;

    }

    /// <summary>
    /// A shape whose data class is outside entitiesOfInterest is handled only while its X is below
    /// 100. The class name is the part after the last '/'. Such a shape and its compartments move
    /// 100 units right, and its connectors are removed. Shapes of interest are collected in X and Y
    /// order and packed by ReduceWhitespace. The file is saved only when something changed, and
    /// errors show a message box instead of propagating.
    /// </summary>
    private void MoveOutEntities(string layoutFileName, List<string> entitiesOfInterest)
    {
      SortedDictionary<decimal, XmlElement> xSorted = new SortedDictionary<decimal,XmlElement>();
      SortedDictionary<decimal, XmlElement> ySorted = new SortedDictionary<decimal,XmlElement>();
      
      XmlDocument layoutDoc = null;

      try
      {
        layoutDoc = new XmlDocument();
        // A null resolver keeps the load from fetching external resources such as a DTD.
        layoutDoc.XmlResolver = null;
        layoutDoc.Load(layoutFileName);

        bool changed = false;

        // Move out classes not of entity interest to the background:
        foreach (XmlElement _classShape in layoutDoc.DocumentElement.SelectNodes("//classShape"))
        {
          DBMLLayout.ShapeBounds bounds = new DBMLLayout.ShapeBounds(_classShape.GetAttribute("absoluteBounds"));
          string classShapeID = _classShape.GetAttribute("Id");

          XmlElement dataClassMonikerNode = (XmlElement)_classShape.SelectSingleNode("DataClassMoniker");
          if (dataClassMonikerNode != null)
          { // should alwayws be not null, but just to be safe...
            string dataClassName =  dataClassMonikerNode.GetAttribute("Name");
            if (dataClassName.Contains("/"))
              dataClassName = dataClassName.Substring(dataClassName.LastIndexOf("/") + 1);

            if (!entitiesOfInterest.Contains(dataClassName))
            { // Move it out:
              if (bounds.X < 100)
              { // this entity is NOT in the set -> it should not be included: move it out.
                bounds.X += 100;
                _classShape.SetAttribute("absoluteBounds", bounds.GetBoundsString());
                changed = true;
                foreach (XmlElement _elementListCompartment in _classShape.SelectNodes("nestedChildShapes/elementListCompartment"))
                {
                  bounds = new DBMLLayout.ShapeBounds(_elementListCompartment.GetAttribute("absoluteBounds"));
                  bounds.X += 100;
                  _elementListCompartment.SetAttribute("absoluteBounds", bounds.GetBoundsString());
                }

                // Also remove assiciaton connectors involving this entity
                foreach (XmlElement _associationConnector in layoutDoc.DocumentElement.SelectNodes("//associationConnector[nodes/classShapeMoniker/@Id='" + classShapeID + "']"))
                {
                  _associationConnector.ParentNode.RemoveChild(_associationConnector); // remove from parent
                }
              }
            }
            else
            { // entity is of interest
              // Equal coordinates get unique keys by adding 0.01 until free, e.g. two shapes at X
              // 2.5 get keys 2.5 and 2.51, so both are kept in reading order.
              decimal sortKey = bounds.X; // sort classes by horizontal position (increasing order):
              while (xSorted.ContainsKey(sortKey))
                sortKey += 0.01m;

              xSorted.Add(sortKey, _classShape);

              sortKey = bounds.Y; // sort classes by vertical position (increasing order):
              while (ySorted.ContainsKey(sortKey))
                sortKey += 0.01m;

              ySorted.Add(sortKey, _classShape);

            }
          }
        }

        // |= runs both passes even when the first already reported a change.
        changed |= ReduceWhitespace(xSorted, true); // Finally, remove excess whitepace between classes
        changed |= ReduceWhitespace(ySorted, false);

        if (changed)
        { // Save layout:
          FileAttributes? _fileAttributes = layoutFileName.MakeFileWriteable();
          layoutDoc.Save(layoutFileName);
          layoutFileName.SetAttributes(_fileAttributes);
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show("Unable to move entity shapes.\r\n\r\n" + ex.Message, AddinSettings.Settings.AppName);
      }
    }

    /// <summary>
    /// Walks shapes in ascending key order and carries the total shift, so each shape also moves by
    /// every gap closed before it. The first shape is compared with a dummy at -1 sized 0.5, so a
    /// leading gap is closed too. prevBounds is rebuilt from the attribute read before the shift,
    /// so gaps are measured on original positions.
    /// </summary>
    private bool ReduceWhitespace(SortedDictionary<decimal, XmlElement> classShapePositions, bool horizontal)
    {
      decimal accReduction = 0;
      DBMLLayout.ShapeBounds prevBounds = new DBMLLayout.ShapeBounds(-1, -1, 0.5m, 0.5m);

      foreach (XmlElement _classShape in classShapePositions.Values)
      {
        string boundsString = _classShape.GetAttribute("absoluteBounds");
        if (horizontal)
          accReduction = ReduceHorizontalWhitespace(accReduction, _classShape, new DBMLLayout.ShapeBounds(boundsString), prevBounds);
        else
          accReduction = ReduceVerticalWhitespace(accReduction, _classShape, new DBMLLayout.ShapeBounds(boundsString), prevBounds);

        prevBounds = new DBMLLayout.ShapeBounds(boundsString);
      }

      return accReduction > 0;
    }

    /// <summary>
    /// A gap is any space beyond one unit below the previous bottom. Example: previous Y 1 and
    /// height 2 give a limit of 4; a shape at Y 6 adds 2 and, with nothing accumulated before,
    /// moves to Y 4. Connectors of every moved shape are removed.
    /// </summary>
    private decimal ReduceVerticalWhitespace(decimal accumulatedReduction, XmlElement classShape, DBMLLayout.ShapeBounds currentBounds, DBMLLayout.ShapeBounds previousBounds)
    {
      string classShapeID = classShape.GetAttribute("Id");

      if (previousBounds != null && (previousBounds.Y + previousBounds.Height) + 1 < currentBounds.Y)
        accumulatedReduction += currentBounds.Y - ((previousBounds.Y + previousBounds.Height) + 1);

      if (accumulatedReduction > 0)
      {
        currentBounds.Y -= accumulatedReduction;
        classShape.SetAttribute("absoluteBounds", currentBounds.GetBoundsString());
        foreach (XmlElement _elementListCompartment in classShape.SelectNodes("nestedChildShapes/elementListCompartment"))
        {
          DBMLLayout.ShapeBounds bounds = new DBMLLayout.ShapeBounds(_elementListCompartment.GetAttribute("absoluteBounds"));
          bounds.Y -= accumulatedReduction;
          _elementListCompartment.SetAttribute("absoluteBounds", bounds.GetBoundsString());
        }

        RemoveConnectors(classShape.OwnerDocument, classShapeID);
      }

      return accumulatedReduction;
    }

    /// <summary>
    /// The allowed spacing is the previous X plus 1.6 times its width, and anything beyond is
    /// removed. Example: previous X 1, width 2 gives a limit of 4.2. A shape at X 5 adds 0.8 and,
    /// with nothing accumulated before, moves to 4.2.
    /// </summary>
    private decimal ReduceHorizontalWhitespace(decimal accumulatedReduction, XmlElement classShape, DBMLLayout.ShapeBounds currentBounds, DBMLLayout.ShapeBounds previousBounds)
    {
      string classShapeID = classShape.GetAttribute("Id");

      if (previousBounds != null && (previousBounds.X + (previousBounds.Width * 1.6m) < currentBounds.X))
        accumulatedReduction += currentBounds.X - ((previousBounds.X + (previousBounds.Width * 1.6m)));

      if (accumulatedReduction > 0)
      {
        currentBounds.X -= accumulatedReduction;
        classShape.SetAttribute("absoluteBounds", currentBounds.GetBoundsString());
        foreach (XmlElement _elementListCompartment in classShape.SelectNodes("nestedChildShapes/elementListCompartment"))
        {
          DBMLLayout.ShapeBounds bounds = new DBMLLayout.ShapeBounds(_elementListCompartment.GetAttribute("absoluteBounds"));
          bounds.X -= accumulatedReduction;
          _elementListCompartment.SetAttribute("absoluteBounds", bounds.GetBoundsString());
        }

        RemoveConnectors(classShape.OwnerDocument, classShapeID);
      }

      return accumulatedReduction;
    }

    /// <summary>
    /// Removes every association connector whose node monikers reference this shape Id at either
    /// end.
    /// </summary>
    private void RemoveConnectors(XmlDocument layoutDocument, string classShapeID)
    {
      // Whenever an entity is moved, we need to remove its association connectors from the .layout file.
      foreach (XmlElement _associationConnector in layoutDocument.DocumentElement.SelectNodes("//associationConnector[nodes/classShapeMoniker/@Id='" + classShapeID + "']"))
      {
        _associationConnector.ParentNode.RemoveChild(_associationConnector); // remove from parent
      }
    }

    /// <summary>
    /// Only non-default views (Ordinal above -1) can be edited. The .views file is saved afterwards
    /// whatever the dialog returned.
    /// </summary>
    internal void EditViewDialog(DTE2 _applicationObject, Document document)
    {
      DBMLView dbmlView = GetSelectedView();
      if (dbmlView.Ordinal > -1)
      {
        ShowViewDialog(document, dbmlView);
        Save(document != null && document.ProjectItem != null ? document.ProjectItem : null);
      }
      else
        MessageBox.Show("The default view can not be modified.", AddinSettings.Settings.AppName);
    }

    /// <summary>
    /// A valid license is required, plus a level above 500 unless there are fewer than five views.
    /// A new view takes the current count as its Ordinal, name number and zero-padded suffix, e.g.
    /// with 3 views: "New View 3" and ".views_003.layout".
    /// </summary>
    internal void AddViewDialog(DTE2 _applicationObject, Document document)
    {
      License license = License.GetLicense();
      if (license.IsValid() && (license.LicenseLevel > 500 || this.Views.Count < 5))
      {
        DBMLView dbmlView = new DBMLView() { Ordinal = this.Views.Count, ViewName = "New View " + this.Views.Count, LayoutFileName = ".views_" + Views.Count.ToString("000") + ".layout" };
        if (ShowViewDialog(document, dbmlView))
        {
          this.Views.Add(dbmlView);

          // This ensures that the .views file is saved, even if the DBML file wasn't modified:
          Save(document.ProjectItem);

          // Copy the current layout and add a new view layout file to the project:
          try
          {
            // The new layout starts as a copy of the selected view's file. The live .layout is
            // used instead when that copy is missing or is not a designer layout. File.Copy
            // without overwrite fails if the target exists, and that failure is ignored.
            string sourceFile = document.FullName + GetSelectedView().LayoutFileName;
            if (!File.Exists(sourceFile) || !IsLayoutFile(sourceFile))
              sourceFile = document.FullName + ".layout"; // (in case of upgrade from an older version where every view had it's own ".layout" file).

            string destinationFile = document.FullName + dbmlView.LayoutFileName;
            FileAttributes? _fileAttributes = destinationFile.MakeFileWriteable();
            File.Copy(sourceFile, destinationFile);
            destinationFile.SetAttributes(_fileAttributes);

            if (document != null && document.ProjectItem != null && document.ProjectItem.ProjectItems != null)
              document.ProjectItem.ProjectItems.AddFromFile(destinationFile);
          }
          catch // just silently ignore if anything goes wrong when copying the layout (the user will have to re-arrange it manually)...
          {
          }

          // Test if the newly created view was specified to only include some entities:
          if (dbmlView.EntitiesOfInterest.Count > 0)
            MoveOutEntities(document.FullName + dbmlView.LayoutFileName, dbmlView.EntitiesOfInterest);
        }
      }
      else
        MessageBox.Show("Your current license do not allow additional views. Please review the licensing options at http://www.vendor.example/dbmltools/", AddinSettings.Settings.AppName,
          MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>
    /// Saves the document first so the DBML read from disk matches the editor, then hands the view
    /// object to DBMLViewSettings. Returns true only when the dialog returns OK.
    /// </summary>
    private bool ShowViewDialog(Document document, DBMLView dbmlView)
    {
      string docFullName = document.FullName;

      // Save the file before messing with the views (to make sure nothing gets lost - that we've got a clean slate)
      if (!document.Saved)
      {
        FileAttributes? _fileAttributes = docFullName.MakeFileWriteable();
        document.Save(docFullName);
        docFullName.SetAttributes(_fileAttributes);
      }

      XmlNamespaceManager xnm = null;
      XmlDocument dbml = DBMLFile.LoadDBMLFile(docFullName, out xnm);

      DBMLViewSettings settings = new DBMLViewSettings() { DBMLFile = dbml, NameSpaceManager = xnm, DBMLView = dbmlView };
      if (settings.ShowDialog() == DialogResult.OK)
        return true;
      else
        return false;
    }
  }

  /// <summary>
  /// One entry in the .views file. LayoutFileName is a suffix appended to the model path, Ordinal
  /// orders the names (-1 for the default), and an empty EntitiesOfInterest means no shapes are
  /// moved out.
  /// </summary>
  public class DBMLView
  {
    public DBMLView()
    {
      this.EntitiesOfInterest = new List<string>();
    }
    public string ViewName { get; set; }
    public string LayoutFileName { get; set; }
    public bool Selected { get; set; }
    public int Ordinal { get; set; }

    public List<string> EntitiesOfInterest { get; set; }
  }
}
