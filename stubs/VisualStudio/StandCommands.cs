// Stand-in for Visual Studio's command table (EnvDTE80.Commands2 / EnvDTE.Commands, EnvDTE.Command)
// and the add-in object (EnvDTE.AddIn). Item throws for an unknown name; AddNamedCommand2 registers
// "<ProgID>.<name>"; AddControl puts the command's control on a command bar.
using System;
using System.Linq;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;

namespace AddinHost
{
    public class StandCommands : StandCollection
    {
        private readonly StandDte _dte;

        public StandCommands(StandDte dte)
            : base(typeof(Commands2), typeof(Commands))
        {
            _dte = dte;
        }

        public StandCommand Item(object index, object id)
        {
            return (StandCommand)Find(index);
        }

        /// <summary>
        /// A name that is already registered is added a second time here, while Visual Studio
        /// throws an ArgumentException for it. The bitmap, context GUIDs, status and style
        /// arguments are ignored.
        /// </summary>
        public StandCommand AddNamedCommand2(object addIn, string name, string buttonText, string tooltip, bool msoButton, object bitmap, object[] contextUIGuids, object status, object style, object controlType)
        {
            StandCommand command = new StandCommand(((StandAddIn)addIn).ProgID + "." + name, buttonText, tooltip, controlType is vsCommandControlType ? (vsCommandControlType)controlType : vsCommandControlType.vsCommandControlTypeButton);
            _items.Add(command);
            return command;
        }

        /// <summary>A toolbar (no parent) in CommandBars, or a popup menu on the parent bar.</summary>
        public StandCommandBar AddCommandBar(string name, vsCommandBarType type, object parent, object position)
        {
            StandCommandBar parentBar = parent as StandCommandBar;
            if (parentBar != null)
            {
                StandCommandBarControl popup = parentBar.Controls.Add(MsoControlType.msoControlPopup, null, null, position, true);
                popup.Caption = name;
                return popup.CommandBar;
            }
            return _dte.CommandBars.Add(name, null, null, true);
        }

        public void RemoveCommandBar(object commandBar)
        {
            ((StandCommandBar)commandBar).Delete();
        }

        protected override string NameOf(Stand item)
        {
            return ((StandCommand)item).Name;
        }
    }

    public class StandCommand : Stand
    {
        private readonly string _buttonText;
        private readonly string _tooltip;
        private readonly vsCommandControlType _controlType;

        public StandCommand(string name, string buttonText, string tooltip, vsCommandControlType controlType)
            : base(typeof(Command))
        {
            Name = name;
            _buttonText = buttonText;
            _tooltip = tooltip;
            _controlType = controlType;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Always true here, while Visual Studio reports whether the command is currently enabled.
        /// </summary>
        public bool IsAvailable
        {
            get { return true; }
        }

        public StandCommandBarControl AddControl(object owner, object position)
        {
            MsoControlType type = _controlType == vsCommandControlType.vsCommandControlTypeDropDownCombo ? MsoControlType.msoControlDropdown : MsoControlType.msoControlButton;
            StandCommandBarControl control = ((StandCommandBar)owner).Controls.Add(type, null, null, position, true);
            control.Caption = _buttonText;
            control.TooltipText = _tooltip;
            control.CommandName = Name;
            return control;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class StandAddIn : Stand
    {
        public StandAddIn(string progID)
            : base(typeof(AddIn))
        {
            ProgID = progID;
            Name = progID;
            Connected = true;
        }

        public string ProgID { get; private set; }
        public string Name { get; private set; }
        public bool Connected { get; set; }
        public object Object { get; set; }
    }
}
