/*
 * Small Visual Studio automation helpers for project paths, opening files and attaching files to a
 * project. Every helper swallows exceptions and reports failure by returning an empty string or
 * null, so callers must check the result. The two AddRelatedFile overloads are extension methods
 * that first look for an existing item holding the file, then add it only if none is found.
 */
using System;
using VSLangProj;
using EnvDTE;
using EnvDTE80;

namespace IxroTro
{
    internal static class VSProject
    {
        /// <summary>
        /// Returns the containing project's full path, or an empty string for a null item, an item
        /// with no project, or any exception thrown by the automation calls.
        /// </summary>
        internal static string GetProjectPath(EnvDTE.ProjectItem projItm)
        {
            try
            {
                if (projItm != null && (projItm.ContainingProject != null))
                {
                    return projItm.ContainingProject.FullName;
                }
                else
                {
                    return String.Empty;
                }
            }
            catch
            {
                return String.Empty;
            }
        }




        /// <summary>
        /// Tries the project item's primary view first and falls back to opening the file by path;
        /// both failures are swallowed. The result is activated and made visible before return, and
        /// it is null only if both attempts failed.
        /// </summary>
        internal static Window OpenFile(EnvDTE80.DTE2 applicationObject, ProjectItem projectItem, String fileName)
        {
            Window w = null;
            try
            {
                // Try to use the project item (faster, preferred)
                w = projectItem.Open(EnvDTE.Constants.vsViewKindPrimary);
            }
            catch
            {
                try
                {
                    // If failed, try to use the existing file (slower)
                    w = applicationObject.ItemOperations.OpenFile(fileName, EnvDTE.Constants.vsViewKindPrimary);
                }
                catch 
                { }
            }

            if (w != null)
            {
                w.Activate();
                w.Visible = true;
            }
            return w;
        }

        /// <summary>
        /// Looks only at the item's direct children, comparing each of their file names
        /// case-insensitively against the full fileName, and returns the first match. Otherwise it
        /// adds the file beneath this item. It returns null for null input or when the add throws.
        /// </summary>
        internal static EnvDTE.ProjectItem AddRelatedFile(this EnvDTE.ProjectItem projectItem, String fileName)
        {
            ProjectItem itm = null;
            if (projectItem != null && projectItem.ProjectItems != null)
            {
                try
                {
                    //If the file already exits in the project, this function should not add it, just return
                    //the existing Projectitem

                    bool projItmFound = false;
                    foreach (ProjectItem pi in projectItem.ProjectItems)
                    {
                        for (short i = 0; i < pi.FileCount; i++)
                        {
                            String fName = pi.get_FileNames(i);
                            if (fName.Equals(fileName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                itm = pi;
                                projItmFound = true;
                                // Leaves the inner loop; the check below then leaves the outer
                                // one, so the first match wins.
                                break;
                            }
                        }
                        if (projItmFound)
                            break;
                    }

                    if (!projItmFound)
                    {
                        itm = projectItem.ProjectItems.AddFromFile(fileName);
                    }
                }
                catch { }
            }

            return itm;
        }

        /// <summary>
        /// Same search-then-add rule as the ProjectItem overload, but over the project's top-level
        /// items, so a matching file nested deeper is not found and gets added again at the top
        /// level.
        /// </summary>
        internal static EnvDTE.ProjectItem AddRelatedFile(this EnvDTE.Project project, String fileName)
        {
            ProjectItem itm = null;
            if (project != null && project.ProjectItems != null)
            {
                try
                {
                    //If the file already exits in the project, this function should not add it, just return
                    //the existing Projectitem

                    bool projItmFound = false;
                    foreach (ProjectItem pi in project.ProjectItems)
                    {
                        for (short i = 0; i < pi.FileCount; i++)
                        {
                            String fName = pi.get_FileNames(i);
                            if (fName.Equals(fileName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                itm = pi;
                                projItmFound = true;
                                break;
                            }
                        }
                        if (projItmFound)
                            break;
                    }

                    if (!projItmFound)
                    {
                        itm = project.ProjectItems.AddFromFile(fileName);
                    }
                }
                catch { }
            }

            return itm;
        }
    }
}
