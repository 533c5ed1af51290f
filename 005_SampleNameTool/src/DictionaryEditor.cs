/*
 * Shows the naming dictionary's eight lists in tabbed grids for editing. The caller must set
 * EntityNameDictionary before the form loads, or the Load handler throws on the null field.
 */
using System;
using System.Windows.Forms;

namespace SampleNameTool
{
    internal partial class DictionaryEditor : Form
    {
        public DictionaryEditor()
        {
            InitializeComponent();
        }

        private DictionaryFile _entityNameDictionary = null;
        internal DictionaryFile EntityNameDictionary
        {
            get
            {
                return _entityNameDictionary;
            }
            set
            {
                _entityNameDictionary = value;
            }
        }

        /// <summary>
        /// Binds each grid to its dictionary list. The grids forbid adding or deleting rows, so
        /// only existing entries can change. OK and Cancel only set DialogResult, and nothing here
        /// saves.
        /// </summary>
        private void DictionaryEditor_Load(object sender, EventArgs e)
        {
            grdEntitySets.DataSource = _entityNameDictionary.EntitySetNames;
            grdEntityTypes.DataSource = _entityNameDictionary.EntityTypeNames;
            grdProperties.DataSource = _entityNameDictionary.PropertyNames;
            grdNavigationProperties.DataSource = _entityNameDictionary.NavigationPropertyNames;
            grdMethods.DataSource = _entityNameDictionary.MethodNames;
            grdRoles.DataSource = _entityNameDictionary.RoleNames;
            grdPluralizations.DataSource = _entityNameDictionary.Pluralizations;
            grdSingularizations.DataSource = _entityNameDictionary.Singularizations;
        }
    }
}
