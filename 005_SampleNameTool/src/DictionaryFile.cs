using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace SampleNameTool
{
    /// <summary>
    /// The sample tool's dictionary: fixed names per context and fixed plurals/singulars.
    /// Persisted with XmlSerializer to one file beside the plug-in's DLL (SampleNameTool.dll.dictionary).
    /// The editor's grids cannot add rows, so names the tool meets are added with an empty
    /// replacement; an empty replacement means "no entry".
    /// </summary>
    public class DictionaryFile
    {
        public DictionaryFile()
        {
            EntitySetNames = new BindingList<NameEntry>();
            EntityTypeNames = new BindingList<NameEntry>();
            PropertyNames = new BindingList<MemberNameEntry>();
            NavigationPropertyNames = new BindingList<NameEntry>();
            MethodNames = new BindingList<NameEntry>();
            RoleNames = new BindingList<NameEntry>();
            Pluralizations = new BindingList<PluralizationEntry>();
            Singularizations = new BindingList<SingularizationEntry>();
        }

        public BindingList<NameEntry> EntitySetNames { get; set; }
        public BindingList<NameEntry> EntityTypeNames { get; set; }
        public BindingList<MemberNameEntry> PropertyNames { get; set; }
        public BindingList<NameEntry> NavigationPropertyNames { get; set; }
        public BindingList<NameEntry> MethodNames { get; set; }
        public BindingList<NameEntry> RoleNames { get; set; }
        public BindingList<PluralizationEntry> Pluralizations { get; set; }
        public BindingList<SingularizationEntry> Singularizations { get; set; }

        internal static string FileName
        {
            get { return Assembly.GetExecutingAssembly().Location + ".dictionary"; }
        }

        private static DictionaryFile _current = null;
        /// <summary>
        /// Loads lazily on first access; kept for the process because the add-in creates a new
        /// tool instance for every call.
        /// </summary>
        internal static DictionaryFile Current
        {
            get
            {
                if (_current == null) { _current = Load(FileName); }
                return _current;
            }
            set { _current = value; }
        }

        /// <summary>
        /// A missing file, or one that cannot be read or deserialized, gives an empty dictionary.
        /// </summary>
        internal static DictionaryFile Load(string fileName)
        {
            if (File.Exists(fileName))
            {
                FileStream fs = null;
                try
                {
                    XmlSerializer xmlFormatter = new XmlSerializer(typeof(DictionaryFile));

                    fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                    return (DictionaryFile)xmlFormatter.Deserialize(fs);
                }
                catch
                {
                }
                finally
                {
                    if (fs != null) { fs.Close(); }
                }
            }
            return new DictionaryFile();
        }

        /// <summary>
        /// Names added without a replacement are not written. FileMode.Create truncates the
        /// existing file. Write errors reach the caller.
        /// </summary>
        internal void Save(string fileName)
        {
            RemoveEmpty(EntitySetNames, e => e.NewName);
            RemoveEmpty(EntityTypeNames, e => e.NewName);
            RemoveEmpty(PropertyNames, e => e.NewName);
            RemoveEmpty(NavigationPropertyNames, e => e.NewName);
            RemoveEmpty(MethodNames, e => e.NewName);
            RemoveEmpty(RoleNames, e => e.NewName);
            RemoveEmpty(Pluralizations, e => e.Plural);
            RemoveEmpty(Singularizations, e => e.Singular);

            XmlSerializer xmlFormatter = new XmlSerializer(typeof(DictionaryFile));

            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                xmlFormatter.Serialize(fs, this);
            }
        }

        private static void RemoveEmpty<T>(BindingList<T> entries, Func<T, string> replacement)
        {
            foreach (T entry in entries.Where(e => string.IsNullOrEmpty(replacement(e))).ToList())
            {
                entries.Remove(entry);
            }
        }

        /// <summary>
        /// A copy for the editor, whose grids change the lists directly even when it is cancelled.
        /// </summary>
        internal DictionaryFile Copy()
        {
            XmlSerializer xmlFormatter = new XmlSerializer(typeof(DictionaryFile));

            using (MemoryStream ms = new MemoryStream())
            {
                xmlFormatter.Serialize(ms, this);
                ms.Position = 0;
                return (DictionaryFile)xmlFormatter.Deserialize(ms);
            }
        }

        /// <summary>
        /// The replacement for name (and parentName, for properties), or null when there is none.
        /// When addIfMissing, a name not yet listed is added with an empty replacement so that it
        /// shows in the editor.
        /// </summary>
        internal string Lookup(BindingList<NameEntry> entries, string name, bool addIfMissing)
        {
            NameEntry entry = entries.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
            if (entry == null)
            {
                if (addIfMissing)
                {
                    entries.Add(new NameEntry() { Name = name, NewName = string.Empty });
                }
                return null;
            }
            return string.IsNullOrEmpty(entry.NewName) ? null : entry.NewName;
        }

        internal string Lookup(BindingList<MemberNameEntry> entries, string parentName, string name, bool addIfMissing)
        {
            MemberNameEntry entry = entries.FirstOrDefault(e => string.Equals(e.ParentName ?? string.Empty, parentName ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                && string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
            if (entry == null)
            {
                if (addIfMissing)
                {
                    entries.Add(new MemberNameEntry() { ParentName = parentName, Name = name, NewName = string.Empty });
                }
                return null;
            }
            return string.IsNullOrEmpty(entry.NewName) ? null : entry.NewName;
        }

        internal string Plural(string singular)
        {
            PluralizationEntry entry = Pluralizations.FirstOrDefault(e => string.Equals(e.Singular, singular, StringComparison.OrdinalIgnoreCase));
            if (entry == null)
            {
                Pluralizations.Add(new PluralizationEntry() { Singular = singular, Plural = string.Empty });
                return null;
            }
            return string.IsNullOrEmpty(entry.Plural) ? null : entry.Plural;
        }

        internal string Singular(string plural)
        {
            SingularizationEntry entry = Singularizations.FirstOrDefault(e => string.Equals(e.Plural, plural, StringComparison.OrdinalIgnoreCase));
            if (entry == null)
            {
                Singularizations.Add(new SingularizationEntry() { Plural = plural, Singular = string.Empty });
                return null;
            }
            return string.IsNullOrEmpty(entry.Singular) ? null : entry.Singular;
        }
    }

    public class NameEntry
    {
        public string Name { get; set; }
        public string NewName { get; set; }
    }

    /// <summary>
    /// Properties arrive with the owning type's name as their parent.
    /// </summary>
    public class MemberNameEntry
    {
        public string ParentName { get; set; }
        public string Name { get; set; }
        public string NewName { get; set; }
    }

    public class PluralizationEntry
    {
        public string Singular { get; set; }
        public string Plural { get; set; }
    }

    public class SingularizationEntry
    {
        public string Plural { get; set; }
        public string Singular { get; set; }
    }
}
