// Stand-in for Visual Studio's automation root (EnvDTE80.DTE2 / EnvDTE._DTE) and its windows
// (EnvDTE.Windows, EnvDTE.Window), ItemOperations, Solution, Events and WindowEvents. One project,
// backed by the model file's real folder; documents open in windows, and activating a window raises
// WindowEvents.WindowActivated as Visual Studio does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;
using EnvDTE80;

namespace AddinHost
{
    public class StandDte : Stand
    {
        private readonly List<StandWindow> _windows = new List<StandWindow>();
        private readonly StandWindow _outputWindow;
        private readonly StandWindowEvents _windowEvents = new StandWindowEvents();

        public StandDte(string projectFolder)
            : base(typeof(DTE2), typeof(_DTE), typeof(DTE))
        {
            Project = new StandProject(this, projectFolder);
            StatusBar = new StandStatusBar();
            ToolWindows = new StandToolWindows();
            CommandBars = new StandCommandBars();
            Commands = new StandCommands(this);
            _outputWindow = new StandWindow(this, null, "Output", Constants.vsWindowKindOutput);
        }

        /// <summary>
        /// A fixed value here, while Visual Studio reports the version of the IDE that is running.
        /// </summary>
        public string Version
        {
            get { return "10.0"; }
        }

        /// <summary>
        /// Fixed to 1033 here, while Visual Studio reports the locale of its own UI.
        /// </summary>
        public int LocaleID
        {
            get { return 1033; }
        }

        public StandDte DTE
        {
            get { return this; }
        }

        public StandProject Project { get; private set; }
        public StandStatusBar StatusBar { get; private set; }
        public StandToolWindows ToolWindows { get; private set; }
        public StandCommandBars CommandBars { get; private set; }
        public StandCommands Commands { get; private set; }
        public StandDocument ActiveDocument { get; private set; }
        public StandWindow ActiveWindow { get; private set; }

        public StandWindows Windows
        {
            get { return new StandWindows(this); }
        }

        public StandItemOperations ItemOperations
        {
            get { return new StandItemOperations(this); }
        }

        public StandSolution Solution
        {
            get { return new StandSolution(this); }
        }

        public StandEvents Events
        {
            get { return new StandEvents(_windowEvents); }
        }

        /// <summary>
        /// viewKind is ignored, so the file opens as OpenWindow opens it, whatever view is asked
        /// for.
        /// </summary>
        public StandWindow OpenFile(string viewKind, string fileName)
        {
            return OpenWindow(fileName);
        }

        /// <summary>A window by kind (the Output window's GUID) or by caption.</summary>
        internal StandWindow FindWindow(string key)
        {
            if (string.Equals(key, Constants.vsWindowKindOutput, StringComparison.OrdinalIgnoreCase) || key == "Output")
            {
                return _outputWindow;
            }
            StandWindow window = _windows.FirstOrDefault(w => string.Equals(w.Caption, key, StringComparison.OrdinalIgnoreCase));
            if (window == null)
            {
                throw new ArgumentException("No window " + key);
            }
            return window;
        }

        /// <summary>Opens (or finds) the window of a file, as Visual Studio's OpenFile does; it is not activated.</summary>
        public StandWindow OpenWindow(string fileName)
        {
            string fullName = Path.GetFullPath(fileName);
            if (!File.Exists(fullName))
            {
                throw new FileNotFoundException("Cannot open " + fullName, fullName);
            }
            StandWindow window = _windows.FirstOrDefault(w => string.Equals(w.Document.FullName, fullName, StringComparison.OrdinalIgnoreCase));
            if (window == null)
            {
                StandDocument document = new StandDocument(this, fullName, Project.FindItem(fullName));
                window = new StandWindow(this, document, Path.GetFileName(fullName), "Document");
                document.Window = window;
                _windows.Add(window);
                Console.WriteLine("[vs] opened " + fullName);
            }
            return window;
        }

        internal void Activate(StandWindow window)
        {
            StandWindow lost = ActiveWindow;
            ActiveWindow = window;
            if (window.Document != null)
            {
                ActiveDocument = window.Document;
            }
            if (lost != window)
            {
                _windowEvents.RaiseWindowActivated(window, lost);
            }
        }

        internal void Close(StandWindow window)
        {
            _windows.Remove(window);
            if (ActiveDocument == window.Document)
            {
                ActiveDocument = null;
            }
            if (ActiveWindow == window)
            {
                ActiveWindow = null;
            }
            Console.WriteLine("[vs] closed " + window.Caption);
        }
    }

    /// <summary>Stand-in for EnvDTE.Windows: Item by kind or caption.</summary>
    public class StandWindows : Stand
    {
        private readonly StandDte _dte;

        public StandWindows(StandDte dte)
            : base(typeof(Windows))
        {
            _dte = dte;
        }

        public StandWindow Item(object index)
        {
            return _dte.FindWindow(Convert.ToString(index));
        }
    }

    /// <summary>Stand-in for EnvDTE.ItemOperations: OpenFile.</summary>
    public class StandItemOperations : Stand
    {
        private readonly StandDte _dte;

        public StandItemOperations(StandDte dte)
            : base(typeof(ItemOperations))
        {
            _dte = dte;
        }

        public StandWindow OpenFile(string fileName, object viewKind)
        {
            return _dte.OpenWindow(fileName);
        }
    }

    /// <summary>Stand-in for EnvDTE.Solution / _Solution: the one project.</summary>
    public class StandSolution : Stand
    {
        private readonly StandDte _dte;

        public StandSolution(StandDte dte)
            : base(typeof(Solution), typeof(_Solution))
        {
            _dte = dte;
        }

        public string FullName
        {
            get { return Path.Combine(_dte.Project.Folder, Path.GetFileName(_dte.Project.Folder) + ".sln"); }
        }

        public StandCollection Projects
        {
            get
            {
                StandCollection projects = new StandCollection(typeof(Projects));
                projects.Items.Add(_dte.Project);
                return projects;
            }
        }
    }

    /// <summary>Stand-in for EnvDTE.Events: WindowEvents only.</summary>
    public class StandEvents : Stand
    {
        private readonly StandWindowEvents _windowEvents;

        public StandEvents(StandWindowEvents windowEvents)
            : base(typeof(Events))
        {
            _windowEvents = windowEvents;
        }

        /// <summary>
        /// windowFilter is ignored here, so handlers hear the activation of any window. Visual
        /// Studio limits the events to the window given.
        /// </summary>
        public StandWindowEvents get_WindowEvents(object windowFilter)
        {
            return _windowEvents;
        }
    }

    /// <summary>Stand-in for EnvDTE.WindowEvents: only WindowActivated is raised.</summary>
    public class StandWindowEvents : Stand
    {
        public StandWindowEvents()
            : base(typeof(WindowEvents), typeof(_dispWindowEvents_Event))
        {
        }

        public event _dispWindowEvents_WindowActivatedEventHandler WindowActivated;

        internal void RaiseWindowActivated(StandWindow gotFocus, StandWindow lostFocus)
        {
            if (WindowActivated != null)
            {
                WindowActivated((Window)Wrap(gotFocus), (Window)Wrap(lostFocus));
            }
        }
    }

    /// <summary>Stand-in for EnvDTE.Window: a document window or the Output tool window.</summary>
    public class StandWindow : Stand
    {
        private readonly StandDte _dte;

        public StandWindow(StandDte dte, StandDocument document, string caption, string kind)
            : base(typeof(Window))
        {
            _dte = dte;
            Document = document;
            Caption = caption;
            ObjectKind = kind;
            Visible = true;
        }

        public StandDocument Document { get; private set; }
        public string Caption { get; set; }
        public string ObjectKind { get; private set; }
        public bool Visible { get; set; }

        public StandProjectItem ProjectItem
        {
            get { return Document != null ? Document.ProjectItem : null; }
        }

        public StandDte DTE
        {
            get { return _dte; }
        }

        public void Activate()
        {
            _dte.Activate(this);
        }

        /// <summary>
        /// saveChanges is ignored here. A window without a document, such as Output, stays open,
        /// while Visual Studio closes any window.
        /// </summary>
        public void Close(object saveChanges)
        {
            if (Document != null)
            {
                Document.Close(saveChanges);
            }
        }
    }
}
