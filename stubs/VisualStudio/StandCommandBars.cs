// Stand-in for Visual Studio's command bars (Microsoft.VisualStudio.CommandBars: CommandBars,
// CommandBar, CommandBarControls, CommandBarControl / CommandBarButton / CommandBarPopup /
// CommandBarComboBox): a MenuBar with File, Edit, View, Tools and Help popups; lookups by name
// throw when absent; control collections are 1-based.
using System;
using System.Linq;
using Microsoft.VisualStudio.CommandBars;

namespace AddinHost
{
    public class StandCommandBars : StandCollection
    {
        public StandCommandBars()
            : base(typeof(CommandBars), typeof(_CommandBars))
        {
            StandCommandBar menuBar = new StandCommandBar("MenuBar", MsoBarType.msoBarTypeMenuBar) { Visible = true };
            foreach (string menu in new[] { "File", "Edit", "View", "Tools", "Help" })
            {
                menuBar.Controls.Add(MsoControlType.msoControlPopup, null, null, null, false).Caption = menu;
            }
            menuBar.Bars = this;
            _items.Add(menuBar);
        }

        public StandCommandBar Add(object name, object position, object menuBar, object temporary)
        {
            StandCommandBar bar = new StandCommandBar(Convert.ToString(name), MsoBarType.msoBarTypeNormal) { Bars = this };
            _items.Add(bar);
            return bar;
        }

        protected override string NameOf(Stand item)
        {
            return ((StandCommandBar)item).Name;
        }
    }

    public class StandCommandBar : Stand
    {
        private static int _nextInstanceId = 1;

        public StandCommandBar(string name, MsoBarType type)
            : base(typeof(CommandBar))
        {
            Name = name;
            Type = type;
            Controls = new StandCommandBarControls(this);
            Enabled = true;
            InstanceId = _nextInstanceId++;
        }

        public string Name { get; set; }
        public MsoBarType Type { get; private set; }
        public StandCommandBarControls Controls { get; private set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public MsoBarPosition Position { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int InstanceId { get; private set; }

        /// <summary>The popup control that holds this bar, if it is a menu.</summary>
        internal StandCommandBarControl Owner { get; set; }

        /// <summary>The collection that holds this bar, if it is a toolbar.</summary>
        internal StandCommandBars Bars { get; set; }

        public int Index
        {
            get { return Bars != null ? Bars.Items.IndexOf(this) + 1 : 1; }
        }

        public void Delete()
        {
            if (Owner != null)
            {
                Owner.Delete(null);
            }
            if (Bars != null)
            {
                Bars.Items.Remove(this);
            }
            Console.WriteLine("[vs] command bar " + Name + " deleted");
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class StandCommandBarControls : StandCollection
    {
        private readonly StandCommandBar _parent;

        public StandCommandBarControls(StandCommandBar parent)
            : base(typeof(CommandBarControls))
        {
            _parent = parent;
        }

        public StandCommandBar Parent
        {
            get { return _parent; }
        }

        /// <summary>Inserts before the 1-based position given, or at the end.</summary>
        public StandCommandBarControl Add(object type, object id, object parameter, object before, object temporary)
        {
            // The id, parameter and temporary arguments are ignored here, so an Id never adds a
            // built-in control the way Office's Add does.
            MsoControlType controlType = type is MsoControlType ? (MsoControlType)type : MsoControlType.msoControlButton;
            StandCommandBarControl control = new StandCommandBarControl(_parent, controlType);
            int index = before is int ? Math.Min(Math.Max((int)before, 1), _items.Count + 1) : _items.Count + 1;
            _items.Insert(index - 1, control);
            return control;
        }

        internal int IndexOf(StandCommandBarControl control)
        {
            return _items.IndexOf(control) + 1;
        }

        internal void Remove(StandCommandBarControl control)
        {
            _items.Remove(control);
        }

        protected override string NameOf(Stand item)
        {
            return ((StandCommandBarControl)item).Caption;
        }
    }

    public class StandCommandBarControl : Stand
    {
        private static int _nextInstanceId = 1;
        private readonly StandCommandBar _parent;

        public StandCommandBarControl(StandCommandBar parent, MsoControlType type)
            : base(InterfacesOf(type))
        {
            _parent = parent;
            Type = type;
            Visible = true;
            Enabled = true;
            InstanceId = _nextInstanceId++;
            if (type == MsoControlType.msoControlPopup)
            {
                CommandBar = new StandCommandBar(string.Empty, MsoBarType.msoBarTypePopup) { Owner = this };
            }
        }

        private static System.Type[] InterfacesOf(MsoControlType type)
        {
            switch (type)
            {
                case MsoControlType.msoControlPopup:
                    return new System.Type[] { typeof(CommandBarPopup), typeof(CommandBarControl) };
                case MsoControlType.msoControlDropdown:
                    return new System.Type[] { typeof(CommandBarComboBox), typeof(CommandBarControl) };
                default:
                    return new System.Type[] { typeof(CommandBarButton), typeof(CommandBarControl) };
            }
        }

        public MsoControlType Type { get; private set; }
        public string Caption { get; set; }
        public string TooltipText { get; set; }
        public string DescriptionText { get; set; }
        public bool BeginGroup { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public int InstanceId { get; private set; }
        public object Picture { get; set; }
        public object Mask { get; set; }

        /// <summary>The bar of a popup control.</summary>
        public StandCommandBar CommandBar { get; private set; }

        /// <summary>The command whose control this is (AddControl).</summary>
        public string CommandName { get; internal set; }

        public StandCommandBar Parent
        {
            get { return _parent; }
        }

        public int Index
        {
            get { return _parent.Controls.IndexOf(this); }
        }

        public string get_accName(object child)
        {
            return Caption;
        }

        public void Delete(object temporary)
        {
            _parent.Controls.Remove(this);
        }

        public override string ToString()
        {
            return Caption;
        }
    }
}
