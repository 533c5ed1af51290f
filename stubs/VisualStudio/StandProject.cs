// Stand-in for Visual Studio's project system (EnvDTE.Project, ProjectItems, ProjectItem,
// Properties, Property, Document, VSLangProj.VSProjectItem) and the light code-model reads
// (EnvDTE.CodeModel.Language and the project's default namespace). The project is the model file's
// real folder: its files are the items (a file named after another plus a suffix, such as
// Model.dbml.layout, nests under it), files that jobs add are added beside the model, and
// RunCustomTool is a logged no-op: code generation is Visual Studio's.
using System;
using System.IO;
using System.Linq;
using EnvDTE;
using VSLangProj;

namespace AddinHost
{
    public class StandProject : Stand
    {
        private readonly StandDte _dte;

        public StandProject(StandDte dte, string folder)
            : base(typeof(Project))
        {
            _dte = dte;
            Folder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
            Name = Path.GetFileName(Folder);
            string projectFile = Directory.GetFiles(Folder, "*.csproj").FirstOrDefault();
            FullName = projectFile ?? Path.Combine(Folder, Name + ".csproj");
            ProjectItems = new StandProjectItems(this, null);
            ProjectItems.Load(Folder);
            Properties = new StandProperties(Tuple.Create("FullPath", (object)(Folder + Path.DirectorySeparatorChar)), Tuple.Create("DefaultNamespace", (object)Name));
            CodeModel = new StandCodeModel(Name);
        }

        public string Folder { get; private set; }
        public string Name { get; private set; }
        public string FullName { get; private set; }
        public StandProjectItems ProjectItems { get; private set; }
        public StandProperties Properties { get; private set; }
        public StandCodeModel CodeModel { get; private set; }

        public string UniqueName
        {
            get { return Path.GetFileName(FullName); }
        }

        public string FileName
        {
            get { return FullName; }
        }

        public StandDte DTE
        {
            get { return _dte; }
        }

        /// <summary>The item of a file anywhere in the project, or null.</summary>
        public StandProjectItem FindItem(string fullName)
        {
            return ProjectItems.FindFile(fullName);
        }
    }

    public class StandProjectItems : StandCollection
    {
        private readonly StandProject _project;
        private readonly StandProjectItem _parent;

        public StandProjectItems(StandProject project, StandProjectItem parent)
            : base(typeof(ProjectItems))
        {
            _project = project;
            _parent = parent;
        }

        public StandProject ContainingProject
        {
            get { return _project; }
        }

        public object Parent
        {
            get { return _parent != null ? (object)_parent : _project; }
        }

        /// <summary>Fills the collection from a folder: subfolders (but bin, obj and hidden ones) and files, each file nested under the file whose name it extends.</summary>
        internal void Load(string folder)
        {
            foreach (string sub in Directory.GetDirectories(folder).OrderBy(d => d))
            {
                string name = Path.GetFileName(sub);
                if (!name.StartsWith(".") && name != "bin" && name != "obj")
                {
                    StandProjectItem item = new StandProjectItem(_project, this, sub, true);
                    item.ProjectItems.Load(sub);
                    _items.Add(item);
                }
            }
            // Shorter names first, so Model.dbml exists before Model.dbml.layout nests under it.
            foreach (string file in Directory.GetFiles(folder).OrderBy(f => f.Length))
            {
                StandProjectItem owner = _items.OfType<StandProjectItem>().Where(i => !i.IsFolder && file.StartsWith(i.FullPath + ".", StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(i => i.FullPath.Length).FirstOrDefault();
                (owner != null ? owner.ProjectItems : this).AddFile(file);
            }
        }

        public StandProjectItem AddFromFile(string fileName)
        {
            StandProjectItem item = FindFile(Path.GetFullPath(fileName));
            if (item == null)
            {
                item = AddFile(fileName);
                Console.WriteLine("[project] added " + item.FullPath);
            }
            return item;
        }

        internal StandProjectItem AddFile(string fileName)
        {
            StandProjectItem item = new StandProjectItem(_project, this, Path.GetFullPath(fileName), false);
            _items.Add(item);
            return item;
        }

        internal StandProjectItem FindFile(string fullName)
        {
            foreach (StandProjectItem item in _items)
            {
                if (string.Equals(item.FullPath, fullName, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
                StandProjectItem found = item.ProjectItems.FindFile(fullName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal void Remove(StandProjectItem item)
        {
            _items.Remove(item);
        }

        protected override string NameOf(Stand item)
        {
            return ((StandProjectItem)item).Name;
        }
    }

    public class StandProjectItem : Stand
    {
        private readonly StandProject _project;
        private readonly StandProjectItems _collection;

        public StandProjectItem(StandProject project, StandProjectItems collection, string fullPath, bool isFolder)
            : base(typeof(ProjectItem))
        {
            _project = project;
            _collection = collection;
            FullPath = fullPath;
            IsFolder = isFolder;
            ProjectItems = new StandProjectItems(project, this);
            Properties = new StandProperties(Tuple.Create("FullPath", (object)fullPath), Tuple.Create("FileName", (object)Path.GetFileName(fullPath)));
            Saved = true;
        }

        public string FullPath { get; private set; }
        public bool IsFolder { get; private set; }
        public StandProjectItems ProjectItems { get; private set; }
        public StandProperties Properties { get; private set; }
        public StandDocument Document { get; internal set; }
        public bool Saved { get; set; }

        public string Name
        {
            get { return Path.GetFileName(FullPath); }
        }

        /// <summary>The physical file or physical folder kind.</summary>
        public string Kind
        {
            get { return IsFolder ? Constants.vsProjectItemKindPhysicalFolder : Constants.vsProjectItemKindPhysicalFile; }
        }

        public short FileCount
        {
            get { return 1; }
        }

        public StandProject ContainingProject
        {
            get { return _project; }
        }

        public StandProjectItems Collection
        {
            get { return _collection; }
        }

        public StandDte DTE
        {
            get { return _project.DTE; }
        }

        /// <summary>The VSLangProj view of the item.</summary>
        public StandVSProjectItem Object
        {
            get { return new StandVSProjectItem(this); }
        }

        /// <summary>Visual Studio's list is 1-based; its C# project system also answers index 0.</summary>
        public string get_FileNames(short index)
        {
            if (index != 0 && index != 1)
            {
                throw new ArgumentException("Index " + index + " is out of range");
            }
            return FullPath;
        }

        public bool get_IsOpen(object viewKind)
        {
            return Document != null;
        }

        /// <summary>Opens the file in a window (not activated) and sets Document.</summary>
        public StandWindow Open(object viewKind)
        {
            return _project.DTE.OpenWindow(FullPath);
        }

        public void Save(object fileName)
        {
            if (Document != null)
            {
                Document.Save(fileName);
            }
            Saved = true;
        }

        public void Remove()
        {
            _collection.Remove(this);
            Console.WriteLine("[project] removed " + FullPath);
        }

        public void Delete()
        {
            Remove();
            File.Delete(FullPath);
        }
    }

    /// <summary>Stand-in for VSLangProj.VSProjectItem: RunCustomTool is logged, not run.</summary>
    public class StandVSProjectItem : Stand
    {
        private readonly StandProjectItem _item;

        public StandVSProjectItem(StandProjectItem item)
            : base(typeof(VSProjectItem))
        {
            _item = item;
        }

        public StandProjectItem ProjectItem
        {
            get { return _item; }
        }

        public StandProject ContainingProject
        {
            get { return _item.ContainingProject; }
        }

        public void RunCustomTool()
        {
            Console.WriteLine("[project] RunCustomTool " + _item.Name + ": not run (code generation is Visual Studio's)");
        }
    }

    /// <summary>Stand-in for EnvDTE.Properties and Property: fixed values by name.</summary>
    public class StandProperties : StandCollection
    {
        public StandProperties(params Tuple<string, object>[] values)
            : base(typeof(Properties))
        {
            foreach (Tuple<string, object> value in values)
            {
                _items.Add(new StandProperty(value.Item1, value.Item2));
            }
        }

        protected override string NameOf(Stand item)
        {
            return ((StandProperty)item).Name;
        }
    }

    public class StandProperty : Stand
    {
        public StandProperty(string name, object value)
            : base(typeof(Property))
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; set; }
    }

    public class StandDocument : Stand
    {
        private readonly StandDte _dte;

        public StandDocument(StandDte dte, string fullName, StandProjectItem projectItem)
            : base(typeof(Document))
        {
            _dte = dte;
            FullName = fullName;
            ProjectItem = projectItem;
            Saved = true;
            if (projectItem != null)
            {
                projectItem.Document = this;
            }
        }

        public string FullName { get; private set; }
        public StandProjectItem ProjectItem { get; private set; }
        public StandWindow Window { get; internal set; }
        public bool Saved { get; set; }

        public string Name
        {
            get { return System.IO.Path.GetFileName(FullName); }
        }

        public string Path
        {
            get { return System.IO.Path.GetDirectoryName(FullName) + System.IO.Path.DirectorySeparatorChar; }
        }

        public bool ReadOnly
        {
            get { return (File.GetAttributes(FullName) & FileAttributes.ReadOnly) != 0; }
        }

        public StandWindow ActiveWindow
        {
            get { return Window; }
        }

        public StandDte DTE
        {
            get { return _dte; }
        }

        /// <summary>The editor holds no changes of its own, so saving (under the same name) only marks the document saved.</summary>
        public vsSaveStatus Save(object fileName)
        {
            Saved = true;
            Console.WriteLine("[vs] saved " + FullName);
            return vsSaveStatus.vsSaveSucceeded;
        }

        public void Activate()
        {
            Window.Activate();
        }

        /// <summary>
        /// save is ignored here, so closing never writes the file or prompts. Visual Studio saves
        /// or discards changes as the vsSaveChanges value asks.
        /// </summary>
        public void Close(object save)
        {
            if (ProjectItem != null && ProjectItem.Document == this)
            {
                ProjectItem.Document = null;
            }
            _dte.Close(Window);
        }
    }

    /// <summary>Stand-in for EnvDTE.CodeModel: the language (C#) and one namespace, the project's default one.</summary>
    public class StandCodeModel : Stand
    {
        private readonly StandCollection _codeElements = new StandCollection(typeof(CodeElements));

        public StandCodeModel(string defaultNamespace)
            : base(typeof(CodeModel))
        {
            _codeElements.Items.Add(new StandCodeNamespace(defaultNamespace));
        }

        public string Language
        {
            get { return CodeModelLanguageConstants.vsCMLanguageCSharp; }
        }

        public StandCollection CodeElements
        {
            get { return _codeElements; }
        }
    }

    public class StandCodeNamespace : Stand
    {
        public StandCodeNamespace(string name)
            : base(typeof(CodeElement), typeof(CodeNamespace))
        {
            Name = name;
        }

        public string Name { get; private set; }

        public string FullName
        {
            get { return Name; }
        }

        public vsCMElement Kind
        {
            get { return vsCMElement.vsCMElementNamespace; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
