// Stand-in for Visual Studio's status bar (EnvDTE.StatusBar) and Output window (EnvDTE.ToolWindows,
// OutputWindow, OutputWindowPanes, OutputWindowPane): what the add-in writes there is printed to the
// console and kept in each pane's Text.
using System;
using System.Text;
using EnvDTE;
using EnvDTE80;

namespace AddinHost
{
    public class StandStatusBar : Stand
    {
        private string _text = string.Empty;

        public StandStatusBar()
            : base(typeof(StatusBar))
        {
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value ?? string.Empty;
                if (_text.Length > 0)
                {
                    Console.WriteLine("[status] " + _text);
                }
            }
        }

        /// <summary>
        /// When inProgress is false, nothing happens here, while Visual Studio hides the progress
        /// bar.
        /// </summary>
        public void Progress(bool inProgress, object label, object amountCompleted, object total)
        {
            if (inProgress)
            {
                Console.WriteLine("[progress] " + label + " " + amountCompleted + "/" + total);
            }
        }

        /// <summary>
        /// An empty body here, while Visual Studio starts or stops the status bar animation.
        /// </summary>
        public void Animate(bool on, object animationType)
        {
        }
    }

    public class StandToolWindows : Stand
    {
        private readonly StandOutputWindow _outputWindow = new StandOutputWindow();

        public StandToolWindows()
            : base(typeof(ToolWindows))
        {
        }

        public StandOutputWindow OutputWindow
        {
            get { return _outputWindow; }
        }
    }

    public class StandOutputWindow : Stand
    {
        private readonly StandOutputWindowPanes _panes = new StandOutputWindowPanes();

        public StandOutputWindow()
            : base(typeof(OutputWindow))
        {
        }

        public StandOutputWindowPanes OutputWindowPanes
        {
            get { return _panes; }
        }
    }

    public class StandOutputWindowPanes : StandCollection
    {
        public StandOutputWindowPanes()
            : base(typeof(OutputWindowPanes))
        {
        }

        public object Add(string name)
        {
            StandOutputWindowPane pane = new StandOutputWindowPane(name);
            _items.Add(pane);
            Console.WriteLine("[output] ----- " + name + " -----");
            return pane;
        }

        protected override string NameOf(Stand item)
        {
            return ((StandOutputWindowPane)item).Name;
        }
    }

    public class StandOutputWindowPane : Stand
    {
        private readonly StringBuilder _text = new StringBuilder();

        public StandOutputWindowPane(string name)
            : base(typeof(OutputWindowPane))
        {
            Name = name;
        }

        public string Name { get; private set; }

        public string Text
        {
            get { return _text.ToString(); }
        }

        public void OutputString(string text)
        {
            _text.Append(text);
            Console.Write(text);
        }

        /// <summary>
        /// An empty body here, while Visual Studio brings the pane to the front.
        /// </summary>
        public void Activate()
        {
        }

        public void Clear()
        {
            _text.Length = 0;
        }
    }
}
