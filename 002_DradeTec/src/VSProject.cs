/*
 * Static helpers around the Visual Studio automation model. GetProjectPath returns the full path
 * of the project holding an item, or an empty string when the item or project is missing or the
 * lookup throws. OpenFile opens an item in its primary view, falls back to opening by file name if
 * that throws, and then activates and shows any window obtained.
 */
namespace DradeTec {
    using EnvDTE;
    using EnvDTE80;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    internal class VSProject {

        internal static string GetProjectPath(ProjectItem projItm) {
            try {
                if (projItm != null && projItm.ContainingProject != null) {
                    return projItm.ContainingProject.FullName;
                } else {
                    return string.Empty;
                }
            } catch {
                return string.Empty;
            }
        }
        internal static Window OpenFile(DTE2 applicationObject, ProjectItem projectItem, string fileName) {
            Window window = null;
            try {
                window = projectItem.Open(EnvDTE.Constants.vsViewKindPrimary);
            } catch {
                window = applicationObject.ItemOperations.OpenFile(fileName, EnvDTE.Constants.vsViewKindPrimary);
            }
            if (window != null) {
                window.Activate();
                window.Visible = true;
            }
            return window;
        }
    }
}
