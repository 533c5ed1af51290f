using System;
using System.Collections.Generic;
using System.IO;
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
            EntitySetNames = new List<NameEntry>();
            EntityTypeNames = new List<NameEntry>();
            PropertyNames = new List<MemberNameEntry>();
            NavigationPropertyNames = new List<NameEntry>();
            MethodNames = new List<NameEntry>();
            RoleNames = new List<NameEntry>();
            Pluralizations = new List<PluralizationEntry>();
            Singularizations = new List<SingularizationEntry>();
        }

        public List<NameEntry> EntitySetNames { get; set; }
        public List<NameEntry> EntityTypeNames { get; set; }
        public List<MemberNameEntry> PropertyNames { get; set; }
        public List<NameEntry> NavigationPropertyNames { get; set; }
        public List<NameEntry> MethodNames { get; set; }
        public List<NameEntry> RoleNames { get; set; }
        public List<PluralizationEntry> Pluralizations { get; set; }
        public List<SingularizationEntry> Singularizations { get; set; }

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
            EntitySetNames.RemoveAll(e => string.IsNullOrEmpty(e.NewName));
            EntityTypeNames.RemoveAll(e => string.IsNullOrEmpty(e.NewName));
            PropertyNames.RemoveAll(e => string.IsNullOrEmpty(e.NewName));
            NavigationPropertyNames.RemoveAll(e => string.IsNullOrEmpty(e.NewName));
            MethodNames.RemoveAll(e => string.IsNullOrEmpty(e.NewName));
            RoleNames.RemoveAll(e => string.IsNullOrEmpty(e.NewName));
            Pluralizations.RemoveAll(e => string.IsNullOrEmpty(e.Plural));
            Singularizations.RemoveAll(e => string.IsNullOrEmpty(e.Singular));

            XmlSerializer xmlFormatter = new XmlSerializer(typeof(DictionaryFile));

            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                xmlFormatter.Serialize(fs, this);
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
        internal string Lookup(List<NameEntry> entries, string name, bool addIfMissing)
        {
            NameEntry entry = entries.Find(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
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

        internal string Lookup(List<MemberNameEntry> entries, string parentName, string name, bool addIfMissing)
        {
            MemberNameEntry entry = entries.Find(e => string.Equals(e.ParentName ?? string.Empty, parentName ?? string.Empty, StringComparison.OrdinalIgnoreCase)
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
            PluralizationEntry entry = Pluralizations.Find(e => string.Equals(e.Singular, singular, StringComparison.OrdinalIgnoreCase));
            if (entry == null)
            {
                Pluralizations.Add(new PluralizationEntry() { Singular = singular, Plural = string.Empty });
                return null;
            }
            return string.IsNullOrEmpty(entry.Plural) ? null : entry.Plural;
        }

        internal string Singular(string plural)
        {
            SingularizationEntry entry = Singularizations.Find(e => string.Equals(e.Plural, plural, StringComparison.OrdinalIgnoreCase));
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
