/*
 * Declares an abstract contract for adjusting names before and after renaming, converting words to
 * plural or singular, and optionally offering a settings dialog.
 */
namespace BrinoTia
{
    public abstract class EntityNameTool
    {
        /// <summary>
        /// Because skipRules is an out parameter, every override must assign it before returning.
        /// </summary>
        public abstract string BeforeRenaming(string name, NameContextEnum nameContext, out bool skipRules, string parentName);
        public abstract string AfterRenaming(string originalName, string name, NameContextEnum nameContext, string parentName);

        public abstract string ToPlural(string word, string suggestion, string text, NameContextEnum nameContext, string parentName);
        public abstract string ToSingular(string word, string suggestion, string text, NameContextEnum nameContext, string parentName);

        public abstract bool HasSettingsDialog();

        public abstract void ShowSettingsDialog();
    }
}
