// The example host: plays Visual Studio's part for the IxroTro add-in, on the stand-in Visual Studio.
//   AddinHost <command> <model file>   runs "IxroTro.Connect.<command>" on the model file
//   AddinHost <model file>             shows the add-in's own startup (menus, toolbar, commands)
using System;
using System.IO;
using System.Linq;
using EnvDTE;
using Extensibility;

namespace AddinHost
{
    /// <summary>
    /// One Visual Studio session with the add-in loaded: the model file open as the active document.
    /// </summary>
    public class AddinSession
    {
        public const string ProgID = "IxroTro.Connect";

        public AddinSession(string modelFile)
        {
            Dte = new StandDte(Path.GetDirectoryName(Path.GetFullPath(modelFile)));
            ModelWindow = Dte.OpenWindow(modelFile);
            AddIn = new StandAddIn(ProgID);
            Connect = new IxroTro.Connect();
            AddIn.Object = Connect;
        }

        public StandDte Dte { get; private set; }
        public StandWindow ModelWindow { get; private set; }
        public StandAddIn AddIn { get; private set; }
        public object Connect { get; private set; }

        /// <summary>Opens the model file, creates Connect and connects it.</summary>
        public static AddinSession Start(string modelFile, ext_ConnectMode mode)
        {
            AddinSession session = new AddinSession(modelFile);
            session.ConnectAddin(mode);
            return session;
        }

        /// <summary>
        /// In ext_cm_CommandLine mode Connect only records the application and add-in objects;
        /// OnStartupComplete starts its window tracking; then the model's window is activated.
        /// OnConnection's failure is thrown.
        /// </summary>
        public void ConnectAddin(ext_ConnectMode mode)
        {
            IDTExtensibility2 addin = (IDTExtensibility2)Connect;
            Array custom = new object[0];
            addin.OnConnection(Dte.Proxy, mode, AddIn.Proxy, ref custom);
            addin.OnStartupComplete(ref custom);
            Activate(ModelWindow.Document.FullName);
        }

        /// <summary>Unloads the add-in as Visual Studio does when it shuts down.</summary>
        public void Disconnect()
        {
            IDTExtensibility2 addin = (IDTExtensibility2)Connect;
            Array custom = new object[0];
            addin.OnBeginShutdown(ref custom);
            addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }

        /// <summary>Opens the file if needed and activates its window, as a click on its tab does.</summary>
        public void Activate(string fileName)
        {
            Dte.OpenWindow(fileName).Activate();
        }

        public vsCommandStatus QueryStatus(string command)
        {
            vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
            object text = null;
            ((IDTCommandTarget)Connect).QueryStatus(ProgID + "." + command, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
            return status;
        }

        /// <summary>Runs the command as a menu click (or a dropdown query) does; returns varOut.</summary>
        public object Exec(string command, object varIn, out bool handled)
        {
            object varOut = null;
            handled = false;
            ((IDTCommandTarget)Connect).Exec(ProgID + "." + command, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
            return varOut;
        }
    }

    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2 || !File.Exists(args[args.Length - 1]))
            {
                Console.WriteLine("usage: AddinHost [<command>] <model file>");
                return 2;
            }
            string modelFile = args[args.Length - 1];
            string command = args.Length == 2 ? args[0] : null;

            ext_ConnectMode mode = command == null ? ext_ConnectMode.ext_cm_Startup : ext_ConnectMode.ext_cm_CommandLine;
            Console.WriteLine("[vs] loading " + AddinSession.ProgID + " (" + mode + ") over " + Path.GetFullPath(modelFile));
            AddinSession session = new AddinSession(modelFile);
            bool connected = false;
            try
            {
                session.ConnectAddin(mode);
                connected = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("[vs] OnConnection failed: " + ex.GetType().Name + ": " + ex.Message);
            }
            if (command == null || !connected)
            {
                PrintCommandBars(session.Dte);
                if (connected)
                {
                    session.Disconnect();
                }
                return connected ? 0 : 1;
            }

            vsCommandStatus status = session.QueryStatus(command);
            Console.WriteLine("[vs] QueryStatus " + command + ": " + ((status & vsCommandStatus.vsCommandStatusInvisible) != 0 ? "invisible" : (status & vsCommandStatus.vsCommandStatusEnabled) != 0 ? "enabled" : "disabled"));
            bool handled;
            object varOut = session.Exec(command, null, out handled);
            Console.WriteLine("[vs] Exec " + command + ": handled=" + handled);
            if (varOut != null)
            {
                Console.WriteLine("[vs] result: " + (varOut is Array ? string.Join(", ", ((Array)varOut).Cast<object>()) : varOut));
            }
            session.Disconnect();
            return 0;
        }

        private static void PrintCommandBars(StandDte dte)
        {
            foreach (StandCommandBar bar in dte.CommandBars.Items)
            {
                Console.WriteLine("[vs] command bar " + bar.Name + (bar.Visible ? "" : " (hidden)"));
                foreach (StandCommandBarControl control in bar.Controls.Items)
                {
                    Console.WriteLine("[vs]   " + control.Caption + (control.Visible ? "" : " (hidden)") + (control.CommandBar != null ? ": " + string.Join(", ", control.CommandBar.Controls.Items.Select(c => c.ToString())) : ""));
                }
            }
            Console.WriteLine("[vs] commands registered: " + dte.Commands.Items.Count + (dte.Commands.Items.Count > 0 ? " (" + string.Join(", ", dte.Commands.Items.Select(c => c.ToString())) + ")" : ""));
        }
    }
}
