/*
 * Holds one set of rules for formatting generated names. Default returns a new instance set for
 * proper casing, underscore removal, no pluralization and no regular expression.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using EnvDTE;
using VSLangProj;


namespace DradeTec
{
    #region Naming preferences

    public class NamePreference
    {

        public NamePreference()
        {
        }


        /// <summary>
        /// Each get builds a new object, so a caller can change the result without affecting other
        /// callers; the private setter does nothing.
        /// </summary>
        static public NamePreference Default
        {
            get
            {
                NamePreference pref = new NamePreference();
                pref.ProperCase = true;
                pref.RemoveUnderscore = true;
                // Default uses empty lists instead of null for the prefix and suffix lists.
                pref.RemovePrefixes = new List<string>();
                pref.RemoveSuffixes = new List<string>();
                pref.Pluralization = PluralizationType.None;
                pref.DualLetterEndingToUpper = false;
                pref.RegExUsage = RegExUsage.NoRegex;
                pref.PreserveLeadingParentName = false;
                pref.AllowCSKeywords = false;
                pref.AllowVBKeywords = false;
                pref.FullyQualifiedName = false;
                return pref;
            }
            private set
            {
            }
        }

        public bool ProperCase { get; set; }

        public bool RemoveUnderscore { get; set; }

        public List<string> RemovePrefixes { get; set; }

        public List<string> RemoveSuffixes { get; set; }

        /// <summary>
        /// AddPrefix, AddSuffix, RegEx and RegExReplacement are not set by Default and stay null.
        /// </summary>
        public string AddPrefix { get; set; }

        public string AddSuffix { get; set; }

        public PluralizationType Pluralization { get; set; }

        /// <summary>
        /// Nullable, but Default sets it to false.
        /// </summary>
        public bool? DualLetterEndingToUpper { get; set; }

        public bool PreserveLeadingParentName { get; set; }
        
        public RegExUsage RegExUsage { get; set; }

        public string RegEx { get; set; }

        public string RegExReplacement { get; set; }

        public bool AllowCSKeywords { get; set; }

        public bool AllowVBKeywords { get; set; }
        
        public bool FullyQualifiedName { get; set; }
    }
    #endregion

}
