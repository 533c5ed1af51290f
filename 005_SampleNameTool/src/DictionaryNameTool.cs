using System.Windows.Forms;
using BrinoTia;

namespace SampleNameTool
{
    /// <summary>
    /// The sample custom naming plug-in: names found in the dictionary (DictionaryFile) are used
    /// instead of the add-in's rules. The add-in lists this type because its direct base is
    /// EntityNameTool, and creates a new instance for every use.
    /// </summary>
    public class DictionaryNameTool : EntityNameTool
    {
        /// <summary>
        /// A listed name is used as it is (skipRules true); other names go through the rules and are
        /// added to the dictionary with an empty replacement, so that the editor shows them.
        /// </summary>
        public override string BeforeRenaming(string name, NameContextEnum nameContext, out bool skipRules, string parentName)
        {
            string newName = Lookup(name, nameContext, parentName, true);
            skipRules = newName != null;
            return newName ?? name;
        }

        public override string AfterRenaming(string originalName, string name, NameContextEnum nameContext, string parentName)
        {
            return Lookup(name, nameContext, parentName, false) ?? name;
        }

        public override string ToPlural(string word, string suggestion, string text, NameContextEnum nameContext, string parentName)
        {
            return DictionaryFile.Current.Plural(word) ?? suggestion;
        }

        public override string ToSingular(string word, string suggestion, string text, NameContextEnum nameContext, string parentName)
        {
            return DictionaryFile.Current.Singular(word) ?? suggestion;
        }

        public override bool HasSettingsDialog()
        {
            return true;
        }

        /// <summary>
        /// The editor works on a copy, so Cancel discards its edits; OK saves the copy and keeps it.
        /// </summary>
        public override void ShowSettingsDialog()
        {
            DictionaryFile dictionary = DictionaryFile.Current.Copy();

            using (DictionaryEditor editor = new DictionaryEditor())
            {
                editor.EntityNameDictionary = dictionary;
                if (editor.ShowDialog() == DialogResult.OK)
                {
                    dictionary.Save(DictionaryFile.FileName);
                    DictionaryFile.Current = dictionary;
                }
            }
        }

        /// <summary>
        /// The replacement for name in the list for nameContext, or null when there is none or the
        /// context has no list.
        /// </summary>
        private static string Lookup(string name, NameContextEnum nameContext, string parentName, bool addIfMissing)
        {
            DictionaryFile dictionary = DictionaryFile.Current;
            switch (nameContext)
            {
                case NameContextEnum.EntitySet:
                    return dictionary.Lookup(dictionary.EntitySetNames, name, addIfMissing);
                case NameContextEnum.EntityType:
                    return dictionary.Lookup(dictionary.EntityTypeNames, name, addIfMissing);
                case NameContextEnum.ScalarMember:
                    return dictionary.Lookup(dictionary.PropertyNames, parentName, name, addIfMissing);
                case NameContextEnum.NavigationProperty:
                    return dictionary.Lookup(dictionary.NavigationPropertyNames, name, addIfMissing);
                case NameContextEnum.Method:
                    return dictionary.Lookup(dictionary.MethodNames, name, addIfMissing);
                case NameContextEnum.AssociationRole:
                    return dictionary.Lookup(dictionary.RoleNames, name, addIfMissing);
                default:
                    return null;
            }
        }
    }
}
