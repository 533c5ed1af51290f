/*
 * Registers a Visual Studio add-in's commands and places them in two spots: a popup menu next to
 * the Tools menu, and a separate toolbar. It then routes the host's status queries and command
 * runs to the feature classes. OnConnection reads the host version, finds or creates the popup and
 * toolbar, reuses or registers each named command, adds controls at fixed positions, hides both
 * bars and starts listening for window activation. The activation handler keeps the shared static
 * state (two document-type flags and the current DBMLViews object) in step with the focused
 * document, and shows the bars only for .dbml or .edmx documents. QueryStatus reads those flags to
 * show or hide each command, and Exec matches command names, mostly by prefix, and calls the
 * matching feature on the active document. When the host shuts down or the user unloads the
 * add-in, OnDisconnection removes both bars and saves the settings.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Resources;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Xml.XPath;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using Extensibility;
using EnvDTE;
using EnvDTE80;
using System.Windows.Forms;
using Microsoft.VisualStudio.CommandBars;
using System.Globalization;

namespace IxroTro
{
    /// <summary>The object for implementing an Add-in.</summary>
    /// <seealso class='IDTExtensibility2' />
    public partial class Connect : IDTExtensibility2, IDTCommandTarget
    {
        #region Private members

        // the db-objects menu:
        private static CommandBarControl _toolsCommandBar = null;

        // the actual toolbar:
        private static CommandBar _dbmlToolbar = null;

        // track window events to be able to switch DBML designer views:
        private static WindowEvents _winEvents = null;
        /// <summary>
        /// Holds the delegate that was subscribed, so the later -= removes that same instance from
        /// _winEvents. The WindowEvents object itself is kept in a static field because a COM event
        /// source that is no longer referenced can be collected, after which its handlers stop
        /// firing.
        /// </summary>
        private static _dispWindowEvents_WindowActivatedEventHandler _windowActivated = null;

        // is a dbml designer document focus
        private static bool _currentDocumentIsDBML = false;
        /// <summary>
        /// At most one of the two flags is true. winEvents_WindowActivated sets them as a pair on
        /// every focus change: EDMX true for .edmx, DBML true for .dbml, or both false for any
        /// other window or none. QueryStatus and Exec read them, so they describe the window that
        /// last gained focus.
        /// </summary>
        private static bool _currentDocumentIsEDMX = false;

        // the current dbml document's view-handling class:
        private static DBMLViews _dbmlViews = null;
        /// <summary>
        /// Host version as a decimal, parsed in OnConnection; for example "10.0" becomes 10.0. It
        /// starts at 10, so anything running before the parse takes the path for version 10 and
        /// later. SetButtonPicture builds a separate mask only when the value is below 10.
        /// </summary>
        private static decimal _visualStudioVersion = 10;

        #endregion Private members

        /// <summary>
        /// Caption of the add-in's popup on the main menu bar. GetOrCreateDropdownMenu looks the
        /// popup up by this caption and gives a newly created popup the same caption, so both uses
        /// must stay identical or a second popup is created.
        /// </summary>
        private const string DBMLEDMXToolsMenuName = "DBML/EDMX Tools";

        // namespace and addin-name of the add-in class:
        private const string AddinProgID = "IxroTro.Connect";

        // DBML add-in command names:
        private const string DBMLRenameCommandName = "GarbelioExtRenameEntities";
        /// <summary>
        /// The host registers each named command under the ProgID, a dot and the name, e.g.
        /// "IxroTro.Connect.GarbelioExtSyncMembers"; toolbar copies append "tb". QueryStatus and
        /// Exec test names with a case-insensitive StartsWith. A new name that begins with an
        /// existing full name would therefore be caught by whichever branch tests the shorter name
        /// first.
        /// </summary>
        private const string DBMLSyncCommandName = "GarbelioExtSyncMembers";
        private const string DBMLDocumentationCommandName = "GarbelioExtDocumentDBML";
        private const string DBMLCompareCommandName = "GarbelioExtCompare";
        private const string DBMLGenerateDDLCommandName = "GarbelioExtGenerateDDL";
        private const string DBMLGenerateRequiredOptionalInterface = "GarbelioExtGenerateRequiredOptional";
        private const string DBMLAddRuntimeLicense = "GarbelioExtAddRuntimeLicense";
        private const string DBMLChangeUpdateCheck = "GarbelioExtChangeUpdateCheck";

        // EDMX add-in command names:
        private const string EDMXRenameCommandName = "GarbelioExtRenameEDMXEntities";
        /// <summary>
        /// EDMX commands have no "tb" toolbar copies. The ones OnConnection places go only into the
        /// popup menu, and QueryStatus ties them to the EDMX flag.
        /// </summary>
        private const string EDMXDocumentationCommandName = "GarbelioExtDocumentEDMX";
        private const string EDMXCleanupCommandName = "GarbelioExtCleanupEDMX";
        private const string EDMXGenerateDDLNew = "GarbelioExtEFGenerateDDLNew";
        private const string EDMXGenerateDDLDiff = "GarbelioExtEFGenerateDDLDiff";
        private const string EDMXGenerateRequiredOptionalInterface = "GarbelioExtEFGenerateRequiredOptional";
        private const string EDMXComplexTypeExtractor = "GarbelioExtEFComplexTypeExtractor";
        private const string EDMXModelSync = "GarbelioExtEFModelSync";


        // add-in command names:
        private const string DBMLExplorerCommandName = "GarbelioDBMLExplorer";
        /// <summary>
        /// License, support and about commands are registered with an enabled initial state. The
        /// document commands start supported but invisible until QueryStatus answers for them.
        /// </summary>
        private const string RegisterLicenseCommandName = "GarbelioRegisterLicense";
        private const string ChangeLicenseCommandName = "GarbelioChangeLicense";
        private const string SupportForumCommandName = "GarbelioSupportForum";
        private const string AboutBoxCommandName = "GarbelioDBMLEDMXAbout";

        // toolbar name:
        private const string DBMLToolbarName = "Garbelio DBML Tools";

        // view dropdown (in the toolbar):
        private const string DBMLViewDropdownName = "DBMLView";
        /// <summary>
        /// Dropdown and diagram-view command names. Exec compares the two dropdown names with ==
        /// (plus a "_1" variant for item lists), while the three view commands are matched by
        /// StartsWith like the others.
        /// </summary>
        private const string DBMLRearrangeLayoutViewCommandName = "DBMLRearrangeCurrentView";
        private const string DBMLEditDiagramViewCommandName = "DBMLEditCurrentView";
        private const string DBMLAddDiagramViewCommandName = "DBMLAddDiagramView";

        // find dropdown:
        private const string DBMLFindDropdownName = "DBMLFind";
        /// <summary>
        /// The full name of this command begins with the full name of DBMLFindDropdownName. In
        /// QueryStatus it therefore falls into the find-dropdown branch, which applies the same
        /// .dbml rule as its own branch.
        /// </summary>
        private const string DBMLFindInDiagramCommandName = "DBMLFindCommand";

        // store the data bound to the add-in instance
        private static DTE2 _applicationObject = null;
        /// <summary>
        /// The AddIn object the host passes to OnConnection. Every AddNamedCommand2 call registers
        /// its command against it. Unlike _applicationObject it is an instance field, set per
        /// Connect object.
        /// </summary>
        private AddIn _addInInstance = null;

        /// <summary>Implements the constructor for the Add-in object. Place your initialization code within this method.</summary>
        public Connect()
        {
            // move the addin settings file:
            AddinSettings.MoveAddinSettingFiles();
            // The settings files are moved before any other work, so the move has already happened
            // when OnConnection later calls AddinSettings.Load.
            TraceLog.WriteLog("Initializing the add-in loader. " + Environment.MachineName + ", " + Environment.UserDomainName + "\\" + Environment.UserName);
            
        }

        /// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being loaded.</summary>
        /// <param term='application'>Root object of the host application.</param>
        /// <param term='connectMode'>Describes how the Add-in is being loaded.</param>
        /// <param term='addInInst'>Object representing this Add-in.</param>
        /// <seealso class='IDTExtensibility2' />
        void IDTExtensibility2.OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            // Any exception from the connect sequence is logged by the catch at the end of the
            // method and rethrown, so the host still sees the failure.
            try
            {
                TraceLog.WriteLog("IDTExtensibility2_OnConnection(" + connectMode.ToString() + ");");

                // Both casts throw InvalidCastException if the host passes other types, and that
                // path also ends in the logging catch and a rethrow.
                _applicationObject = (DTE2)application;
                _addInInstance = (AddIn)addInInst;

                // The version is parsed with US number formatting, so the dot is read as the
                // decimal separator whatever the host culture: "10.0" gives 10.0 and "9.0" gives
                // 9.0. If parsing fails, TryParse writes 0 into the field, which SetButtonPicture
                // also treats as below 10.
                decimal.TryParse(_applicationObject.Version, NumberStyles.Any, new CultureInfo("en-us").NumberFormat, out _visualStudioVersion);
                TraceLog.WriteLog("VS version: " + _applicationObject.Version + " / " + _visualStudioVersion.ToString());

                // Menus, toolbar and commands are built only when the add-in loads at or after
                // startup. In any other connect mode the method ends after logging the version.
                if (connectMode == ext_ConnectMode.ext_cm_Startup || connectMode == ext_ConnectMode.ext_cm_AfterStartup)
                {
                    AddinSettings.Load();

                    // Looks up the main menu bar by its non-localized name; the add-in's popup is
                    // found on it or added to it.
                    CommandBars cmdBars = (CommandBars)_applicationObject.CommandBars;
                    CommandBar menuBarCommandBar = cmdBars["MenuBar"];

                    TraceLog.WriteLog(menuBarCommandBar == null ? "menuBarCommandBar==null" : "menuBarCommandBar: " + menuBarCommandBar.Name);

                    // Finds the existing popup by caption, or creates a temporary one after the
                    // Tools menu. It is kept in a static field so the activation handler and
                    // OnDisconnection can show, hide and delete it.
                    _toolsCommandBar = GetOrCreateDropdownMenu(menuBarCommandBar);

                    // The popup's CommandBar is the container the menu controls are added to. A
                    // null control gives null here, and the null test before adding controls then
                    // skips all menu and toolbar placement.
                    CommandBarPopup toolsCommandBar = (CommandBarPopup)_toolsCommandBar;

                    TraceLog.WriteLog(_toolsCommandBar == null ? "toolsCommandBar==null" : "toolsCommandBar: " + _toolsCommandBar.Type.ToString());

                    // Returns the existing toolbar with its controls removed, a newly created
                    // toolbar, or null if creation failed; every later use tests for null.
                    _dbmlToolbar = GetOrCreateDBMLToolbar();
                    
                    TraceLog.WriteLog(_dbmlToolbar==null ? "dbmlToolbar==null" : "dbmlToolbar: " + _dbmlToolbar.Name);

                    // When the strong-name check fails, the method opens a web page, runs the
                    // update check on this thread, shows a message and returns. This happens
                    // before any command is registered or window tracking starts; the popup and
                    // toolbar found or created above stay as they are.
                    if (!StrongName.VerifyStrongName())
                    {
                        System.Diagnostics.Process.Start("http://www.microsoft.com/genuine/validate");
                        VersionChecker.CheckForUpdates(null);
                        MessageBox.Show("Assembly verification failed for IxroTro.dll.\r\nThe file may have been tampered with.", AddinSettings.Settings.AppName);
                        return;
                    }


                    // Tools menu items:
                    TraceLog.WriteLog("Initializing commands...");

                    // Only ArgumentException is caught here, and it is logged as a control that
                    // already exists; any other exception escapes to the outer catch, which
                    // rethrows. Each GetOrCreate call below returns the command already registered
                    // under its name or registers a new one, so repeated loads reuse commands
                    // instead of adding duplicates.
                    try
                    {
                        // DBML menu commands:
                        Command dbmlRenameCommand = GetOrCreateDBMLRenameCommand(false);
                        Command dbmlSyncCommand = GetOrCreateDBMLSyncCommand(false);
                        Command dbmlDocCommand = GetOrCreateDBMLDocCommand(false);
                        Command dbmlCompareCommand = GetOrCreateDBMLCompareCommand(false);
                        Command dbmlGenerateDDLCommand = GetOrCreateDBMLGenerateDDLCommand(false);
                        Command dbmlOptionalRequiredCommand = GetOrCreateDBMLOptionalRequiredCommand(false);
                        Command dbmlChangeUpdateCheckCommand = GetOrCreateDBMLChangeUpdateCheckCommand(false);

                        // DBML toolbar commands:
                        Command tbDbmlRenameCommand = GetOrCreateDBMLRenameCommand(true);
                        // The toolbar copies use the same GetOrCreate methods with true. This
                        // appends "tb" to the name and registers picture-only buttons whose
                        // caption becomes the tooltip. Separate commands let the menu and toolbar
                        // show different text for the same feature while Exec and QueryStatus
                        // treat both alike through the prefix test.
                        Command tbDbmlSyncCommand = GetOrCreateDBMLSyncCommand(true);
                        Command tbDbmlDocCommand = GetOrCreateDBMLDocCommand(true);
                        Command tbDbmlCompareCommand = GetOrCreateDBMLCompareCommand(true);
                        Command tbDbmlGenerateDDLCommand = GetOrCreateDBMLGenerateDDLCommand(true);
                        Command tbDbmlOptionalRequiredCommand = GetOrCreateDBMLOptionalRequiredCommand(true);
                        Command tbDbmlAddDiagramCommand = GetOrCreateDBMLAddDiagramCommand(true);
                        Command tbDbmlEditDiagramCommand = GetOrCreateDBMLEditDiagramCommand(true);
                        Command tbDbmlRearrangeViewCommand = GetOrCreateDBMLRearrangeViewCommand(true);

                        // EDMX (version 4.0 and above)/DB menu commands:
                        Command edmxRenameCommand = GetOrCreateEDMXRenameCommand();
                        // The EDMX GetOrCreate methods take no argument and register a single
                        // menu-style command each.
                        Command edmxModelSync = GetOrCreateEDMXModelSyncCommand();
                        Command edmxDocCommand = GetOrCreateEDMXDocCommand();
                        Command edmxComplexTypeExtractorCommand = GetOrCreateEDMXComplexTypeExtractorCommand();
                        Command edmxCleanupCommand = GetOrCreateEDMXCleanupCommand();
                        Command edmxGenerateDDLNewCommand = GetOrCreateEDMXGenerateDDLNewCommand();
                        Command edmxOptionalRequiredCommand = GetOrCreateEDMXOptionalRequiredCommand();

                        // These four commands are not tied to a document type. QueryStatus keeps
                        // the two license commands invisible and the support and about commands
                        // enabled.
                        Command licenseRegCommand = GetOrCreateLicenseCommand();
                        Command licenseChangeCommand = GetOrCreateLicenseChangeCommand();
                        Command supportForumCommand = GetOrCreateSupportForumCommand();
                        Command aboutBoxCommand = GetOrCreateAboutBoxCommand();

                        // View dropdown:
                        Command dbmlViewDropdownCommand = GetOrCreateDBMLViewDropdown();

                        // Controls are added only when the rename and sync commands and the popup
                        // exist and a second strong-name check passes. Otherwise both bars stay
                        // empty and are hidden below as usual.
                        if (dbmlRenameCommand != null && dbmlSyncCommand != null && toolsCommandBar != null && StrongName.VerifyStrongName())
                        {
                            // ================== create menus ==================
                            CommandBarButton button = null;

                            // ================== set up command associations and assign icons ==================

                            TraceLog.WriteLog("Setting command associations and icons...");

                            // DBML menus and commands:

                            // building main DBML/EDMX tools menu:
                            button = (CommandBarButton)dbmlRenameCommand.AddControl(toolsCommandBar.CommandBar, 1);
                            // AddControl's second argument is the 1-based position in the bar, so
                            // the DBML items fill positions 1 to 7 of the popup in this order.
                            // SetButtonPicture then replaces the placeholder icon from
                            // registration with the named bitmap.
                            SetButtonPicture(button, buttonImages.renameEntities);

                            button = (CommandBarButton)dbmlSyncCommand.AddControl(toolsCommandBar.CommandBar, 2);
                            SetButtonPicture(button, buttonImages.syncModelWithDB);

                            button = (CommandBarButton)dbmlCompareCommand.AddControl(toolsCommandBar.CommandBar, 3);
                            SetButtonPicture(button, buttonImages.compareModel2DB);

                            button = (CommandBarButton)dbmlGenerateDDLCommand.AddControl(toolsCommandBar.CommandBar, 4);
                            SetButtonPicture(button, buttonImages.model2DDL);

                            button = (CommandBarButton)dbmlDocCommand.AddControl(toolsCommandBar.CommandBar, 5);
                            SetButtonPicture(button, buttonImages.updateDocumentation);

                            button = (CommandBarButton)dbmlOptionalRequiredCommand.AddControl(toolsCommandBar.CommandBar, 6);
                            SetButtonPicture(button, buttonImages.generateInterfaces);

                            button = (CommandBarButton)dbmlChangeUpdateCheckCommand.AddControl(toolsCommandBar.CommandBar, 7);
                            SetButtonPicture(button, buttonImages.concurrencyCheck);

                            // EDMX/DB menu:

                            button = (CommandBarButton)edmxRenameCommand.AddControl(toolsCommandBar.CommandBar, 8);
                            // BeginGroup draws a separator before the control, splitting the EDMX
                            // items starting at position 8 from the DBML items above them.
                            button.BeginGroup = true;
                            SetButtonPicture(button, buttonImages.renameEntities);

                            button = (CommandBarButton)edmxModelSync.AddControl(toolsCommandBar.CommandBar, 9);
                            // Caption and tooltip are set on this menu control itself, replacing
                            // the text the command was registered with for this entry only.
                            button.Caption = "Model Comparer...";
                            button.TooltipText = "Compare the model with the underlying database schema and find differences between DB <-> SSDL <-> CSDL";
                            SetButtonPicture(button, buttonImages.syncModelWithDB);

                            button = (CommandBarButton)edmxDocCommand.AddControl(toolsCommandBar.CommandBar, 10);
                            SetButtonPicture(button, buttonImages.updateDocumentation);

                            button = (CommandBarButton)edmxComplexTypeExtractorCommand.AddControl(toolsCommandBar.CommandBar, 11);
                            SetButtonPicture(button, buttonImages.complexType);

                            button = (CommandBarButton)edmxOptionalRequiredCommand.AddControl(toolsCommandBar.CommandBar, 12);
                            SetButtonPicture(button, buttonImages.generateInterfaces);

                            // The cleanup and new-database DDL items at positions 13 and 14 get no
                            // picture, and the separator before 13 sets them apart from the other
                            // EDMX items.
                            button = (CommandBarButton)edmxCleanupCommand.AddControl(toolsCommandBar.CommandBar, 13);
                            button.BeginGroup = true;

                            button = (CommandBarButton)edmxGenerateDDLNewCommand.AddControl(toolsCommandBar.CommandBar, 14);

                            // register license:

                            button = (CommandBarButton)licenseRegCommand.AddControl(toolsCommandBar.CommandBar, 15);
                            // Positions 15 to 18 hold the register, change-license, support and
                            // about items, with separators before the register and support
                            // entries.
                            button.BeginGroup = true;

                            // change license/online support:
                            button = (CommandBarButton)licenseChangeCommand.AddControl(toolsCommandBar.CommandBar, 16);

                            button = (CommandBarButton)supportForumCommand.AddControl(toolsCommandBar.CommandBar, 17);
                            button.BeginGroup = true;

                            button = (CommandBarButton)aboutBoxCommand.AddControl(toolsCommandBar.CommandBar, 18);

                            // The toolbar may be null when creating it failed; the menu items
                            // above are still in place in that case.
                            if (_dbmlToolbar != null)
                            {
                                // command controls on toolbar:
                                button = (CommandBarButton)tbDbmlRenameCommand.AddControl(_dbmlToolbar, 1);
                                SetButtonPicture(button, buttonImages.renameEntities);

                                button = (CommandBarButton)tbDbmlSyncCommand.AddControl(_dbmlToolbar, 2);
                                SetButtonPicture(button, buttonImages.syncModelWithDB);

                                button = (CommandBarButton)tbDbmlCompareCommand.AddControl(_dbmlToolbar, 3);
                                SetButtonPicture(button, buttonImages.compareModel2DB);

                                button = (CommandBarButton)tbDbmlGenerateDDLCommand.AddControl(_dbmlToolbar, 4);
                                SetButtonPicture(button, buttonImages.model2DDL);

                                button = (CommandBarButton)tbDbmlDocCommand.AddControl(_dbmlToolbar, 5);
                                SetButtonPicture(button, buttonImages.updateDocumentation);

                                button = (CommandBarButton)tbDbmlOptionalRequiredCommand.AddControl(_dbmlToolbar, 6);
                                SetButtonPicture(button, buttonImages.generateInterfaces);

                                // view dropdown (in toolbar):
                                ((CommandBarControl)dbmlViewDropdownCommand.AddControl(_dbmlToolbar, 7)).BeginGroup = true;

                                // new layout view button:
                                button = (CommandBarButton)tbDbmlAddDiagramCommand.AddControl(_dbmlToolbar, 8);
                                // The view dropdown sits at toolbar position 7 with a separator
                                // before it. It is followed by the add, edit and rearrange view
                                // buttons at 8, 9 and 10.
                                SetButtonPicture(button, buttonImages.addLayout);

                                // edit current layout view settings button:
                                button = (CommandBarButton)tbDbmlEditDiagramCommand.AddControl(_dbmlToolbar, 9);
                                SetButtonPicture(button, buttonImages.editViewSettings);

                                // rearrange layout view button:
                                button = (CommandBarButton)tbDbmlRearrangeViewCommand.AddControl(_dbmlToolbar, 10);
                                SetButtonPicture(button, buttonImages.cleanLayout);
                            }
                        }

                    }
                    catch (ArgumentException aex)
                    {
                        // control already exists:
                        TraceLog.WriteLog("OnConnection ArgumentException: " + aex.ToString());
                    }

                    // Reached whether or not the command setup finished, since an
                    // ArgumentException there is only logged.
                    TraceLog.WriteLog("OnConnection completed...");

                    // Both bars start hidden even when just populated. winEvents_WindowActivated
                    // shows the toolbar for .dbml documents and the popup for .dbml or .edmx
                    // documents.
                    if (_dbmlToolbar != null)
                    {
                        _dbmlToolbar.Visible = false;
                    }

                    _toolsCommandBar.Visible = false;

                    // The update check runs on a thread-pool thread so OnConnection returns
                    // without waiting for it. This overload passes null as the callback's state.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(VersionChecker.CheckForUpdates));

                    // Subscribing last means no activation event reaches the handler before the
                    // bars and commands exist. OnStartupComplete subscribes again, and the
                    // unsubscribe inside BeginTrackWindowEvents keeps a single subscription.
                    BeginTrackWindowEvents();
                }
            }
            catch (Exception ex)
            {
                TraceLog.WriteLog("OnConnection exception: " + ex.ToString());
                // A bare throw keeps the original stack trace in the exception the host receives.
                throw;
            }
        }

        /// <summary>
        /// Returns the rearrange-view command, registering it if the lookup fails. The "tb" suffix
        /// makes the toolbar and menu copies distinct commands; OnConnection creates only the
        /// toolbar copy. The same lookup-or-register pattern, with the same arguments, is repeated
        /// by the other DBML GetOrCreate methods that take toolbarButton.
        /// </summary>
        private Command GetOrCreateDBMLRearrangeViewCommand(bool toolbarButton)
        {
            string suffix = toolbarButton ? "tb" : string.Empty;
            Commands2 commands = (Commands2)_applicationObject.Commands;
            try
            {
                // Commands.Item throws when no command has that full name, so the exception, not a
                // null result, leads to registration. The -1 leaves the command ID out of the
                // lookup.
                return commands.Item(AddinProgID + "." + DBMLRearrangeLayoutViewCommandName + suffix, -1);
            }
            catch
            {
                // No context GUIDs are passed, so visibility is decided by QueryStatus rather than
                // by UI contexts.
                object[] contextGUIDS = new object[] { };
                string caption = "Rearrange current diagram layout view";
                string description = "Move entities not on the 'entities of interest' list to an 'off screen' position.";

                // Worked example for the toolbar copy: name "DBMLRearrangeCurrentViewtb", empty
                // button text, tooltip set to the caption, built-in bitmap 1 as placeholder,
                // initial state supported but invisible, and style 1, the picture-only style. The
                // menu copy gets the caption as its text, the description as its tooltip and the
                // picture-and-text style.
                return commands.AddNamedCommand2(_addInInstance, DBMLRearrangeLayoutViewCommandName + suffix,
                    toolbarButton ? string.Empty : caption,
                    toolbarButton ? caption : description,
                    true, 1, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, 
                    toolbarButton ? 1 : (int)(vsCommandStyle.vsCommandStylePictAndText),
                    vsCommandControlType.vsCommandControlTypeButton);
            }
        }

        /// <summary>
        /// Returns or registers the find-in-diagram command with the same suffix and flag pattern
        /// as the other DBML view commands.
        /// </summary>
        private Command GetOrCreateDBMLSearchCommand(bool toolbarButton)
        {
            string suffix = toolbarButton ? "tb" : string.Empty;
            Commands2 commands = (Commands2)_applicationObject.Commands;
            try
            {
                return commands.Item(AddinProgID + "." + DBMLFindInDiagramCommandName + suffix, -1);
            }
            catch
            {
                object[] contextGUIDS = new object[] { };
                string caption = "Find in diagram";
                string description = "Find an entity by name or underlying table name in the diagram.";

                return commands.AddNamedCommand2(_addInInstance, DBMLFindInDiagramCommandName + suffix,
                    toolbarButton ? string.Empty : caption,
                    toolbarButton ? caption : description,
                    true, 1, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, 
                    toolbarButton ? 1 : (int)(vsCommandStyle.vsCommandStylePictAndText),
                    vsCommandControlType.vsCommandControlTypeButton);
            }
        }

        /// <summary>
        /// Returns or registers the edit-view command. Exec opens DBMLViews.EditViewDialog for it
        /// when the DBML flag is set and view state is loaded.
        /// </summary>
        private Command GetOrCreateDBMLEditDiagramCommand(bool toolbarButton)
        {
            string suffix = toolbarButton ? "tb" : string.Empty;
            Commands2 commands = (Commands2)_applicationObject.Commands;
            try
            {
                return commands.Item(AddinProgID + "." + DBMLEditDiagramViewCommandName + suffix, -1);
            }
            catch
            {
                object[] contextGUIDS = new object[] { };
                string caption = "Edit current diagram view";
                string description = "Edit settings for the current diagram view.";

                return commands.AddNamedCommand2(_addInInstance, DBMLEditDiagramViewCommandName + suffix,
                    toolbarButton ? string.Empty : caption,
                    toolbarButton ? caption : description,
                    true, 1, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, 
                    toolbarButton ? 1 : (int)(vsCommandStyle.vsCommandStylePictAndText),
                    vsCommandControlType.vsCommandControlTypeButton);
            }
        }

        /// <summary>
        /// Returns or registers the add-view command. Exec opens DBMLViews.AddViewDialog for it
        /// under the same conditions as the edit command.
        /// </summary>
        private Command GetOrCreateDBMLAddDiagramCommand(bool toolbarButton)
        {
            string suffix = toolbarButton ? "tb" : string.Empty;
            Commands2 commands = (Commands2)_applicationObject.Commands;
            try
            {
                return commands.Item(AddinProgID + "." + DBMLAddDiagramViewCommandName + suffix, -1);
            }
            catch
            {
                object[] contextGUIDS = new object[] { };
                string caption = "Add new diagram view";
                string description = "Add a new diagram view to the current Linq-to-SQL designer.";

                return commands.AddNamedCommand2(_addInInstance, DBMLAddDiagramViewCommandName + suffix,
                    toolbarButton ? string.Empty : caption,
                    toolbarButton ? caption : description,
                    true, 1, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, 
                    toolbarButton ? 1 : (int)(vsCommandStyle.vsCommandStylePictAndText),
                    vsCommandControlType.vsCommandControlTypeButton);
            }
        }

        /// <summary>
        /// Sets a control's icon from a bitmap and, for host versions below 10, a separate
        /// transparency mask as well. A failure building or assigning the mask is only logged and
        /// leaves the picture in place. A failure in the picture conversion or assignment
        /// propagates to the caller.
        /// </summary>
        private void SetButtonPicture(CommandBarButton button, System.Drawing.Bitmap bitmap)
        {
            stdole.IPictureDisp pic = null;
            stdole.IPictureDisp mask = null;

            TraceLog.WriteLog("button/menu: " + (button!=null ? button.Caption : "null") + ", " + (button!=null ? button.DescriptionText : string.Empty) + " " + (bitmap==null ? "no bitmap" : bitmap.Size.ToString()));

            // the following lines convert "Magenta" transparent backgrounds of 16x16 bmps into proper transparent images.
            pic = ImageConverter2.ImageToIpicture(bitmap);
            button.Picture = (stdole.StdPicture)pic;
            // Example: a version of 9.0 builds a mask from the bitmap using white, black and
            // fuchsia as the colour arguments, while 10.0 or higher skips this block and keeps
            // only the picture.
            if (_visualStudioVersion < 10)
            {
                try
                {
                    mask = ImageConverter2.GetIPictureDispMask(bitmap, Color.White, Color.Black, Color.Fuchsia);
                    button.Mask = (stdole.StdPicture)mask;
                    TraceLog.WriteLog("Mask: " + ((stdole.Picture)button.Mask).Handle.ToString());
                }
                catch (Exception maskex)
                {
                    TraceLog.WriteLog("Setting mask failed - " + maskex.ToString());
                }
            }
        }

        /// <summary>
        /// Subscribes _windowActivated to the window events kept in _winEvents. It is called more
        /// than once, so the handler subscribed before is removed first and stays subscribed once.
        /// </summary>
        private void BeginTrackWindowEvents()
        {
            TraceLog.WriteLog("BeginTrackWindowEvents");
            if (_winEvents != null)
            {
                _winEvents.WindowActivated -= _windowActivated;
            }
            // A null window filter subscribes to activation of any window, not of one particular
            // window.
            _winEvents = _applicationObject.Events.get_WindowEvents(null);
            _windowActivated = new _dispWindowEvents_WindowActivatedEventHandler(winEvents_WindowActivated);
            _winEvents.WindowActivated += _windowActivated;
        }

        /// <summary>
        /// Removes the handler while a command changes the designer's state, so focus changes
        /// caused by that command do not save and drop the DBML views. It dereferences _winEvents,
        /// so BeginTrackWindowEvents must have run first.
        /// </summary>
        private void EndTrackWindowEvents()
        {
            TraceLog.WriteLog("EndTrackWindowEvents");
            _winEvents.WindowActivated -= _windowActivated;
        }

        /// <summary>
        /// Keeps the shared state in step with the focused document, in a fixed order. First it
        /// saves the views of a .dbml window that is losing focus. Then it records the toolbar
        /// preference while the flags still describe the previous window. After that it classifies
        /// the new window, and finally it shows or hides both bars.
        /// </summary>
        private void winEvents_WindowActivated(Window gotFocus, Window lostFocus)
        {
            // use get/savedbmlviews logic to alleviate handler order dependency:
            string lostName = lostFocus != null && lostFocus.Document != null ? lostFocus.Document.FullName : null;
            // A window whose Document is null yields a null name and counts as neither .dbml nor
            // .edmx, which clears both flags below.
            string gotName = gotFocus != null && gotFocus.Document != null ? gotFocus.Document.FullName : null;

            TraceLog.WriteLog("Focus change from " + (lostName ?? "[none]") + " to " + (gotName ?? "[none]"));

            // save lost windows' changes:
            if (lostName != null && lostName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
            {
                // Views are saved only when a .dbml window loses focus, passing its project item,
                // or null when it has none. The reference is then dropped, so the next .dbml
                // activation loads views afresh.
                if (_dbmlViews != null)
                {
                    _dbmlViews.Save(lostFocus != null && lostFocus.Document != null && lostFocus.Document.ProjectItem != null ? lostFocus.Document.ProjectItem : null);
                }
                _dbmlViews = null;
            }

            // save the toolbar state:
            if (_currentDocumentIsDBML && _dbmlToolbar!=null)
            {
                // The flags still describe the window that lost focus, so this stores whether the
                // toolbar was left shown while in a DBML document. Example: hiding the toolbar in
                // a .dbml, then switching to a .cs file stores false; returning to the .dbml keeps
                // it hidden.
                AddinSettings.Settings.ToolbarVisible = _dbmlToolbar.Visible;
            }

            // .edmx is tested before .dbml, and the extension test ignores case, so "Model.EDMX"
            // also matches.
            if (gotName != null && gotName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
            {
                _currentDocumentIsEDMX = true;
                _currentDocumentIsDBML = false;
            }
            else if (gotName != null && gotName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
            {
                _currentDocumentIsDBML = true;
                _currentDocumentIsEDMX = false;

                // A new DBMLViews object is obtained for the document that gained focus, from its
                // full path and project item. The rearrange, edit, add and dropdown commands in
                // Exec work on this object.
                _dbmlViews = DBMLViews.GetDBMLViews(gotName, gotFocus != null && gotFocus.Document != null && gotFocus.Document.ProjectItem != null ? gotFocus.Document.ProjectItem : null); 
            }
            else
            {
                _currentDocumentIsDBML = false;
                _currentDocumentIsEDMX = false;
            }

            // show/hide toolbar for new window:
            if (_dbmlToolbar != null)
            {
                // The toolbar is shown only for a DBML document, and only when the stored
                // preference allows it.
                _dbmlToolbar.Visible = _currentDocumentIsDBML && AddinSettings.Settings.ToolbarVisible;
            }

            if (_toolsCommandBar != null)
            {
                // The popup holds both DBML and EDMX items, so it is shown for either document
                // type; QueryStatus hides the items of the other type.
                _toolsCommandBar.Visible = _currentDocumentIsDBML || _currentDocumentIsEDMX;
            }
        }

        /// <summary>
        /// Returns or registers the view dropdown combo. Unlike the buttons, it is registered
        /// enabled and supported, with false for the MSO-button argument, and has no "tb" copy.
        /// Exec answers it under its own name for the selection and current text, and under the
        /// name with "_1" appended for the item list.
        /// </summary>
        private Command GetOrCreateDBMLViewDropdown()
        {
            Commands2 commands = (Commands2)_applicationObject.Commands;
            try
            {
                return commands.Item(AddinProgID + "." + DBMLViewDropdownName, -1);
            }
            catch
            {
                object[] contextGUIDS = new object[] { };
                return commands.AddNamedCommand2(_addInInstance, DBMLViewDropdownName, "DBML Diagram View", "Select DBML Diagram Layout View", false, 1, ref contextGUIDS,
                    (int)vsCommandStatus.vsCommandStatusEnabled + (int)vsCommandStatus.vsCommandStatusSupported, (int)vsCommandStyle.vsCommandStylePictAndText, vsCommandControlType.vsCommandControlTypeDropDownCombo);
            }
        }

        /// <summary>
        /// Returns or registers the find dropdown combo with the same flags as the view dropdown.
        /// Exec handles its selection under its own name and its item list under the "_1" name.
        /// </summary>
        private Command GetOrCreateDBMLFindDropdown()
        {
            Commands2 commands = (Commands2)_applicationObject.Commands;
            try
            {
                return commands.Item(AddinProgID + "." + DBMLFindDropdownName, -1);
            }
            catch
            {
                object[] contextGUIDS = new object[] { };
                return commands.AddNamedCommand2(_addInInstance, DBMLFindDropdownName, "Find", "Find Entity or Table", false, 1, ref contextGUIDS,
                    (int)vsCommandStatus.vsCommandStatusEnabled + (int)vsCommandStatus.vsCommandStatusSupported, (int)vsCommandStyle.vsCommandStylePictAndText, vsCommandControlType.vsCommandControlTypeDropDownCombo);
            }
        }

        /// <summary>
        /// Finds the add-in's toolbar by name and clears its controls, or creates it when absent.
        /// Not finding it is signalled by throwing ArgumentException, so the creation code lives in
        /// the catch block. The result is null only if creation itself fails.
        /// </summary>
        private CommandBar GetOrCreateDBMLToolbar()
        {
            CommandBar dbmlToolbar = null;

            try
            {
                TraceLog.WriteLog("attempting to locate 'Garbelio DBML Tools' toolbar");
                CommandBars cmdBars = (CommandBars)_applicationObject.CommandBars;
                TraceLog.WriteLog("commandbars: " + cmdBars.Count);
                // Linear search over all command bars by exact, case-sensitive name; the first
                // match wins.
                foreach (CommandBar cb in cmdBars)
                {
                    if (cb.Name == DBMLToolbarName)
                    {
                        dbmlToolbar = cb;
                        TraceLog.WriteLog("found commandbar - " + cb.Name);
                        break;
                    }
                }

                if (dbmlToolbar == null)
                {
                    // This exception only steers control into the creation path; the catch below
                    // logs it and it never leaves the method.
                    throw new ArgumentException("toolbar " + DBMLToolbarName + " not found");
                }

                TraceLog.WriteLog("toolbar: " + dbmlToolbar.Name);
                TraceLog.WriteLog("toolbar controls: " + dbmlToolbar.Controls.Count);
                
                int ii = 0;
                try
                {
                    // Old controls are removed so that OnConnection can add them again in a known
                    // order. Each delete shrinks the collection, so the first control (index 1:
                    // command bar collections are 1-based) is read again each time. An error stops
                    // the loop and is only logged, which can leave some stale controls.
                    while (dbmlToolbar.Controls.Count > 0)
                    {
                        CommandBarControl control = dbmlToolbar.Controls[1];
                        control.Delete(false);
                        TraceLog.WriteLog("control " + ii.ToString() + " deleted");
                        ii++;
                    }
                }
                catch (Exception ex)
                {
                    TraceLog.WriteLog("failed to delete " + ii.ToString() + " from dbml toolbar.\r\n" + ex.ToString());
                }

                TraceLog.WriteLog("toolbar reference acquired..." + dbmlToolbar.Index + ", " + dbmlToolbar.InstanceId);

            }
            catch (Exception ex)
            {
                try
                {
                    TraceLog.WriteLog("toolbar not found: " + ex.ToString());

                    // do not simply create one - toolbar can take forever to find if no toolbar of that name exist and the toolbar element is null
                    Commands2 commands = (Commands2)_applicationObject.Commands;

                    // create toolbar:
                    TraceLog.WriteLog("commands: " + commands.ToString());
                    // A newly created toolbar is docked at the top and made visible here.
                    // OnConnection hides it again after filling it, until a .dbml window is
                    // activated.
                    dbmlToolbar = (CommandBar)commands.AddCommandBar(DBMLToolbarName, vsCommandBarType.vsCommandBarTypeToolbar, null, commands.Count);
                    TraceLog.WriteLog("Toolbar created: " + dbmlToolbar.ToString());

                    // set position
                    dbmlToolbar.Position = MsoBarPosition.msoBarTop;
                    TraceLog.WriteLog("Toolbar position: " + dbmlToolbar.Position.ToString());

                    // show it
                    dbmlToolbar.Visible = true;
                    TraceLog.WriteLog("Toolbar visibility: " + dbmlToolbar.Visible.ToString());
                }
                catch (Exception)
                {
                    // just smile and ignore it
                    TraceLog.WriteLog("Failed to create toolbar: " + ex.ToString());
                }

                // Both return paths give the same variable: the found and cleared toolbar, the
                // newly created one, or null when creation failed.
                return dbmlToolbar;
            }

            return dbmlToolbar;
        }

        /// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being unloaded.</summary>
        /// <param term='disconnectMode'>Describes how the Add-in is being unloaded.</param>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        void IDTExtensibility2.OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
            // Removes the popup and toolbar and saves settings only when the host shuts down or
            // the user unloads the add-in; other disconnect modes leave all three alone.
            TraceLog.WriteLog("IDTExtensibility2_OnDisconnection(" + disconnectMode.ToString());

            if (disconnectMode == ext_DisconnectMode.ext_dm_HostShutdown ||
             disconnectMode == ext_DisconnectMode.ext_dm_UserClosed)
            {
                try
                {
                    if (_toolsCommandBar != null)
                    {
                        TraceLog.WriteLog("Deleting toolsCommandBar");
                        // Missing.Value leaves Delete's optional argument at its default. Each
                        // removal has its own try block, so a failure here does not stop the
                        // toolbar removal or the settings save.
                        _toolsCommandBar.Delete(System.Reflection.Missing.Value);
                    }
                }
                catch // don't care
                {
                }

                try
                {
                    if (_dbmlToolbar != null)
                    {
                        TraceLog.WriteLog("Deleting dbmlToolbar");
                        try
                        {
                            // The toolbar's state is logged in a nested try, so a failure reading
                            // any property does not prevent the Delete that follows.
                            TraceLog.WriteLog("toolbar status: Index: " + _dbmlToolbar.Index.ToString() + ", Left: " + _dbmlToolbar.Left.ToString() + ", Top: " + _dbmlToolbar.Top.ToString() + ", Position: " + _dbmlToolbar.Position.ToString() + ", Visible: " + _dbmlToolbar.Visible.ToString() + ", Enabled: " + _dbmlToolbar.Enabled.ToString());
                        }
                        catch
                        {
                        }
                        _dbmlToolbar.Delete();
                    }
                }
                catch // don't care
                {
                }

                // Saving last persists values such as ToolbarVisible, which the activation handler
                // only changes in memory.
                AddinSettings.Save();
            }
        }

        /// <summary>
        ///Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification when the collection of Add-ins has changed.
        ///</summary>        
        ///<param name='custom'>Array of parameters that are host application specific.</param>
        ///<seealso class='IDTExtensibility2' />		
        void IDTExtensibility2.OnAddInsUpdate(ref System.Array custom)
        {
            TraceLog.WriteLog("IDTExtensibility2_OnAddinsUpdate");
        }

        /// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        void IDTExtensibility2.OnStartupComplete(ref Array custom)
        {
            TraceLog.WriteLog("IDTExtensibility2_OnStartupComplete");
            // Attaches to the window events again once the host has finished loading, replacing
            // the subscription made in OnConnection.
            BeginTrackWindowEvents();
        }

        /// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification that the host application is being unloaded.</summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        void IDTExtensibility2.OnBeginShutdown(ref Array custom)
        {
            TraceLog.WriteLog("IDTExtensibility2_OnBeginShutdown");
        }

        #region Handler implementation for the Garbelio add-ins

        /// <summary>
        /// Tells the host whether each command is shown and enabled. Branches match the name by
        /// case-insensitive prefix, so the "tb" toolbar copies and the "_1" dropdown queries share
        /// their base command's branch. A name matching no branch leaves status as the host passed
        /// it.
        /// </summary>
        void IDTCommandTarget.QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
        {
            TraceLog.WriteLog("QueryStatus: " + (commandName ?? string.Empty));

            // Status is set only when no text is requested; for other requests both status and
            // commandText are left unchanged.
            if (neededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
            {

                // DBML commands are enabled and supported while a DBML document has focus, and
                // invisible otherwise. Example: with an .edmx open,
                // "IxroTro.Connect.GarbelioExtRenameEntitiestb" reaches this branch and is
                // reported invisible.
                if (commandName.StartsWith(AddinProgID + "." + DBMLRenameCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsDBML)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + DBMLSyncCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsDBML)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + DBMLCompareCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsDBML)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + DBMLGenerateDDLCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsDBML)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + DBMLDocumentationCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsDBML)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + DBMLGenerateRequiredOptionalInterface, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsDBML)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + DBMLChangeUpdateCheck, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsDBML)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + DBMLRearrangeLayoutViewCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsDBML)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + DBMLEditDiagramViewCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsDBML)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + DBMLAddDiagramViewCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsDBML)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + EDMXGenerateRequiredOptionalInterface, StringComparison.InvariantCultureIgnoreCase))
                {
                    // EDMX commands follow the same rule, but read the EDMX flag.
                    if (_currentDocumentIsEDMX)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + EDMXComplexTypeExtractor, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsEDMX)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + EDMXModelSync, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsEDMX)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + EDMXRenameCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsEDMX)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + EDMXDocumentationCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsEDMX)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + EDMXCleanupCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsEDMX)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + EDMXGenerateDDLNew, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsEDMX)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + EDMXGenerateDDLDiff, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The diff DDL command is reported invisible whatever document is open.
                    status = vsCommandStatus.vsCommandStatusInvisible;
                }
                else if (commandName.StartsWith(AddinProgID + "." + DBMLExplorerCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The explorer and both license commands are kept invisible here as well,
                    // although the license commands were registered with an enabled initial state.
                    status = vsCommandStatus.vsCommandStatusInvisible;
                }
                else if (commandName.StartsWith(AddinProgID + "." + RegisterLicenseCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                    status = vsCommandStatus.vsCommandStatusInvisible;
                }
                else if (commandName.StartsWith(AddinProgID + "." + ChangeLicenseCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                    status = vsCommandStatus.vsCommandStatusInvisible;
                }
                else if (commandName.StartsWith(AddinProgID + "." + SupportForumCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                        // Support and about are enabled regardless of the open document.
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                }
                else if (commandName.StartsWith(AddinProgID + "." + AboutBoxCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                }
                else if (commandName.StartsWith(AddinProgID + "." + DBMLViewDropdownName, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Covers both "DBMLView" and "DBMLView_1", since the prefix test matches both
                    // names.
                    if (_currentDocumentIsDBML)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + DBMLFindDropdownName, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The prefix "IxroTro.Connect.DBMLFind" also matches
                    // "IxroTro.Connect.DBMLFindCommand", so the find-in-diagram command is decided
                    // here; the later branch gives the same result.
                    if (_currentDocumentIsDBML)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
                else if (commandName.StartsWith(AddinProgID + "." + DBMLFindInDiagramCommandName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (_currentDocumentIsDBML)
                    {
                        status = vsCommandStatus.vsCommandStatusEnabled
                               | vsCommandStatus.vsCommandStatusSupported;
                    }
                    else
                    {
                        status = vsCommandStatus.vsCommandStatusInvisible;
                    }
                }
            }
        }

        /// <summary>
        /// Runs a command chosen from the menu, toolbar or a dropdown. Each matching branch sets
        /// handled and returns, so only the first match runs. Any exception is caught at the end
        /// and shown to the user, not passed on to the host.
        /// </summary>
        void IDTCommandTarget.Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
        {
            try
            {
                TraceLog.WriteLog("Exec " + (commandName ?? string.Empty));

                // Reset first, so a name that matches no branch leaves the command reported as not
                // handled.
                handled = false;

                // Only the default execute option runs anything; other options fall through with
                // handled false.
                if (executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
                {
                    // The rename, EDMX rename, sync, compare and generate-DDL branches also
                    // require the strong-name check. If it fails, the name matches no later branch
                    // and handled stays false. These branches test the active document's extension
                    // directly instead of reading the document flags.
                    if (commandName.StartsWith(AddinProgID + "." + DBMLRenameCommandName, StringComparison.InvariantCultureIgnoreCase)
                        && StrongName.VerifyStrongName())
                    {
                        if (_applicationObject.ActiveDocument != null && _applicationObject.ActiveDocument.FullName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
                        {
                            try
                            {
                                DBMLNamingConventions.RenameEntities(_applicationObject, _applicationObject.ActiveDocument);
                            }
                            catch
                            {
                                throw;
                            }
                        }
                        // handled is set even when the active document is not a .dbml file and
                        // nothing ran.
                        handled = true;
                        return;
                    }

                    if (commandName.StartsWith(AddinProgID + "." + EDMXRenameCommandName, StringComparison.InvariantCultureIgnoreCase)
                        && StrongName.VerifyStrongName())
                    {
                        if (_applicationObject.ActiveDocument != null && _applicationObject.ActiveDocument.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
                        {
                            EDMXNamingConventions.RenameEntities(_applicationObject, _applicationObject.ActiveDocument);
                        }
                        handled = true;
                        return;
                    }

                    if (commandName.StartsWith(AddinProgID + "." + DBMLSyncCommandName, StringComparison.InvariantCultureIgnoreCase)
                        && StrongName.VerifyStrongName())
                    {
                        if (_applicationObject.ActiveDocument != null && _applicationObject.ActiveDocument.FullName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Sync, compare and DDL generation share SyncDBMLToDatabase and differ
                            // only in the two flags: false/false here, true/false for compare,
                            // true/true for DDL.
                            DBMLSynchronization.SyncDBMLToDatabase(_applicationObject, _applicationObject.ActiveDocument, false, false);
                        }
                        handled = true;
                        return;
                    }

                    if (commandName.StartsWith(AddinProgID + "." + DBMLCompareCommandName, StringComparison.InvariantCultureIgnoreCase)
                        && StrongName.VerifyStrongName())
                    {
                        if (_applicationObject.ActiveDocument != null && _applicationObject.ActiveDocument.FullName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
                        {
                            DBMLSynchronization.SyncDBMLToDatabase(_applicationObject, _applicationObject.ActiveDocument, true, false);
                        }
                        handled = true;
                        return;
                    }

                    if (commandName.StartsWith(AddinProgID + "." + DBMLGenerateDDLCommandName, StringComparison.InvariantCultureIgnoreCase)
                        && StrongName.VerifyStrongName())
                    {
                        if (_applicationObject.ActiveDocument != null && _applicationObject.ActiveDocument.FullName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
                        {
                            DBMLSynchronization.SyncDBMLToDatabase(_applicationObject, _applicationObject.ActiveDocument, true, true);
                        }
                        handled = true;
                        return;
                    }

                    // From here on no strong-name check is made; only the active document's
                    // extension gates each call.
                    if (commandName.StartsWith(AddinProgID + "." + DBMLDocumentationCommandName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (_applicationObject.ActiveDocument != null && _applicationObject.ActiveDocument.FullName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
                        {
                            SchemaDocumentation.UpdateDBMLDocumentation(_applicationObject, _applicationObject.ActiveDocument);
                        }
                        handled = true;
                        return;
                    }

                    if (commandName.StartsWith(AddinProgID + "." + EDMXDocumentationCommandName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (_applicationObject.ActiveDocument != null && _applicationObject.ActiveDocument.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
                        {
                            SchemaDocumentation.UpdateEDMXDocumentation(_applicationObject, _applicationObject.ActiveDocument);
                        }
                        handled = true;
                        return;
                    }

                    if (commandName.StartsWith(AddinProgID + "." + DBMLGenerateRequiredOptionalInterface, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (_applicationObject.ActiveDocument != null && _applicationObject.ActiveDocument.FullName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
                        {
                            OptionalRequired.GenerateOptionalRequired(_applicationObject, _applicationObject.ActiveDocument);
                        }
                        handled = true;
                        return;
                    }

                    if (commandName.StartsWith(AddinProgID + "." + DBMLChangeUpdateCheck, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (_applicationObject.ActiveDocument != null && _applicationObject.ActiveDocument.FullName.EndsWith(".dbml", StringComparison.InvariantCultureIgnoreCase))
                        {
                            UpdateCheckChanger.ChangeUpdateCheck(_applicationObject, _applicationObject.ActiveDocument);
                        }
                        handled = true;
                        return;
                    }

                    // The view commands check the DBML flag and _dbmlViews, the state kept by the
                    // activation handler, instead of the document extension; with no loaded views
                    // they are marked handled without doing anything.
                    if (commandName.StartsWith(AddinProgID + "." + DBMLRearrangeLayoutViewCommandName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // .dbml commands
                        if (_currentDocumentIsDBML && _dbmlViews != null)
                        {
                            EndTrackWindowEvents(); // don't want to revert to previous layout view in this context!
                            // With tracking off, window activations caused by the rearrange do not
                            // save and drop _dbmlViews in the middle of the call; tracking is
                            // subscribed again right after.
                            _dbmlViews.RearrangeCurrentViewLayout(_applicationObject, _applicationObject.ActiveDocument);
                            BeginTrackWindowEvents();
                        }
                        handled = true;
                        return;
                    }

                    if (commandName.StartsWith(AddinProgID + "." + DBMLEditDiagramViewCommandName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (_currentDocumentIsDBML && _dbmlViews != null)
                        {
                            _dbmlViews.EditViewDialog(_applicationObject, _applicationObject.ActiveDocument);
                        }
                        handled = true;
                        return;
                    }

                    if (commandName.StartsWith(AddinProgID + "." + DBMLAddDiagramViewCommandName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (_currentDocumentIsDBML && _dbmlViews != null)
                        {
                            _dbmlViews.AddViewDialog(_applicationObject, _applicationObject.ActiveDocument);
                        }
                        handled = true;
                        return;
                    }
                    // EDMX commands
                    if (commandName.StartsWith(AddinProgID + "." + EDMXGenerateRequiredOptionalInterface, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (_applicationObject.ActiveDocument != null && _applicationObject.ActiveDocument.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The EDMX command calls the same
                            // OptionalRequired.GenerateOptionalRequired as the DBML command,
                            // passing the active .edmx document.
                            OptionalRequired.GenerateOptionalRequired(_applicationObject, _applicationObject.ActiveDocument);
                        }
                        handled = true;
                        return;
                    }

                    if (commandName.StartsWith(AddinProgID + "." + EDMXComplexTypeExtractor, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (_applicationObject.ActiveDocument != null && _applicationObject.ActiveDocument.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
                        {
                            ComplexTypeExtractor.ShowComplexTypeExtractor(_applicationObject, _applicationObject.ActiveDocument);
                        }
                        handled = true;
                        return;
                    }

                    if (commandName.StartsWith(AddinProgID + "." + EDMXModelSync, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (_applicationObject.ActiveDocument != null && _applicationObject.ActiveDocument.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
                        {
                            EDMXModelComparer.ShowModelComparer(_applicationObject, _applicationObject.ActiveDocument);
                        }
                        handled = true;
                        return;
                    }
                    if (commandName.StartsWith(AddinProgID + "." + EDMXCleanupCommandName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (_applicationObject.ActiveDocument != null && _applicationObject.ActiveDocument.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Cleanup and new-database DDL ask first: Yes, the default button,
                            // opens the model comparer, and No runs the older routine for the same
                            // document.
                            DialogResult dr = MessageBox.Show("This feature has been superseded by the Model Comparer for EFv4 models. " +
                                "It is recommended that you use the Model Comparer for this task.\r\n" +
                                "Do you want to use the Model Comparer instead?", AddinSettings.Settings.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                            if (dr == DialogResult.Yes)
                            {
                                EDMXModelComparer.ShowModelComparer(_applicationObject, _applicationObject.ActiveDocument);
                            }
                            else
                            {
                                EDMXCleanup.CleanupEDMX(_applicationObject, _applicationObject.ActiveDocument);
                            }
                        }
                        handled = true;
                        return;
                    }
                    if (commandName.StartsWith(AddinProgID + "." + EDMXGenerateDDLNew, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (_applicationObject.ActiveDocument != null && _applicationObject.ActiveDocument.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
                        {
                            DialogResult dr = MessageBox.Show("This feature has been superseded by the Model Comparer for EFv4 models. " +
                                "It is recommended that you use the Model Comparer for this task.\r\n" +
                                "Do you want to use the Model Comparer instead?", AddinSettings.Settings.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                            if (dr == DialogResult.Yes)
                            {
                                EDMXModelComparer.ShowModelComparer(_applicationObject, _applicationObject.ActiveDocument);
                            }
                            else
                            {
                                // true selects the new-database script; the diff branch below
                                // passes false to the same GenerateDDL.
                                SSDLToDDL.GenerateDDL(_applicationObject, _applicationObject.ActiveDocument, true);
                            }
                        }
                        handled = true;
                        return;
                    }
                    if (commandName.StartsWith(AddinProgID + "." + EDMXGenerateDDLDiff, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (_applicationObject.ActiveDocument != null && _applicationObject.ActiveDocument.FullName.EndsWith(".edmx", StringComparison.InvariantCultureIgnoreCase))
                        {
                            SSDLToDDL.GenerateDDL(_applicationObject, _applicationObject.ActiveDocument, false);
                        }
                        handled = true;
                        return;
                    }
                    // Register and change license open the same modal license window.
                    if (commandName.StartsWith(AddinProgID + "." + RegisterLicenseCommandName, StringComparison.InvariantCultureIgnoreCase)
                        || commandName.StartsWith(AddinProgID + "." + ChangeLicenseCommandName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        LicenseWindow lic = new LicenseWindow();
                        lic.ShowDialog();
                        handled = true;
                        return;
                    }
                    if (commandName.StartsWith(AddinProgID + "." + SupportForumCommandName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        System.Diagnostics.Process.Start("http://www.dbmltools.example/supportforum.aspx");
                    }
                    else if (commandName.StartsWith(AddinProgID + "." + AboutBoxCommandName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        ShowAboutBox();
                    }
                    else 
                    {
                        // DBML Diagram view dropdown:
                        if (commandName == AddinProgID + "." + DBMLViewDropdownName)
                        {
                            // SELECT - save and switch
                            // NOTE: this command shows up as 2 commands with 2 names - with differences only in the case of the instanceid (AddinInstID) tail!
                            if (_dbmlViews != null)
                            {
                                // A string in varIn is the user's selection in the view dropdown.
                                // Without one, the host is asking for the text to show, which is
                                // returned through varOut.
                                if (varIn != null && varIn is string)
                                {
                                    // change views:
                                    Application.UseWaitCursor = true;
                                    EndTrackWindowEvents(); // don't want to switch to other window in this case
                                    string errorDetails = null;
                                    
                                    // SwitchView reports success as a bool and fills errorDetails
                                    // on failure. The message is shown only after tracking is back
                                    // on and the wait cursor is cleared.
                                    bool switched = _dbmlViews.SwitchView((string)varIn, _applicationObject.ActiveDocument, _applicationObject.StatusBar, out errorDetails);
                                    BeginTrackWindowEvents();
                                    Application.UseWaitCursor = false;
                                    if (!switched)
                                    {
                                        MessageBox.Show("Switching views failed.\r\n" + errorDetails, AddinSettings.Settings.AppName);
                                    }
                                }
                                else
                                {
                                    // get current view name:
                                    varOut = _dbmlViews.GetSelectedViewName();
                                }
                            }
                            handled = true;
                            return;
                        }
                        // query output for the dropdown
                        else if (commandName == AddinProgID + "." + DBMLViewDropdownName + "_1")
                        {
                            // get view names after loading view definitions from the underlying .layout file (if applicable):
                            // this determination is made at get/saveviews time - keep query short and to the point:
                            string[] viewNames = null;
                            // Answers the "_1" item-list query with the view names when a DBML
                            // document with loaded views is active; otherwise varOut is set to
                            // null.
                            if (_currentDocumentIsDBML && _dbmlViews != null)
                            {
                                viewNames = _dbmlViews.GetViewNames();
                            }
                            varOut = viewNames;
                            
                            handled = true;
                            return;
                        }
                        // Find dropdown
                        else if (commandName == AddinProgID + "." + DBMLFindDropdownName)
                        {
                            // A string in varIn is the text chosen or typed in the find box and is
                            // passed to DBMLFind.FindEntity; any other call clears varOut.
                            if (varIn != null && varIn is string)
                            {
                                // get selection - find element
                                Application.UseWaitCursor = true;
                                DBMLFind.FindEntity(_applicationObject, (string)varIn);
                                Application.UseWaitCursor = false;
                            }
                            else
                            {
                                // get items:
                                varOut = null;
                            }
                            handled = true;
                            return;

                        }
                        // Find dropdown get items
                        else if (commandName == AddinProgID + "." + DBMLFindDropdownName + "_1")
                        {
                            string[] matches = null;
                            if (_currentDocumentIsDBML)
                            {
                                // The find box's item list is the entity and table names read from
                                // the active document, or null when the DBML flag is not set.
                                matches = DBMLFile.GetEntitiesAndTables(_applicationObject.ActiveDocument);
                            }
                            varOut = matches;
                            handled = true;
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown, and the exception is not rethrown, so the
                // host does not see it.
                MessageBox.Show("Command " + (commandName ?? string.Empty) + " failed.\r\n\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Shows the about dialog modally; Exec returns after it is closed.
        /// </summary>
        private void ShowAboutBox()
        {
            AboutBox about = new AboutBox();
            about.ShowDialog();
        }

        /// <summary>
        /// Figure out the tools menu name - needed to make shure the menus are located in the right place
        /// </summary>
        /// <returns>Name of the (localized) VS tools menu.</returns>
        private string GetToolsMenuName()
        {
            // Picks the resource key for the Tools menu caption in the host's UI language, so the
            // popup can be placed after the localized Tools menu. Example: LocaleID 1033 is
            // culture en-US, giving the key "enTools"; 1031 gives "deTools". Any exception falls
            // back to the English caption.
            string toolsMenuName = null;

            try
            {
                TraceLog.WriteLog("GetToolsMenuName");

                ResourceManager resourceManager = new ResourceManager("IxroTro.CommandBar", Assembly.GetExecutingAssembly());

                if (resourceManager == null)
                {
                    TraceLog.WriteLog("resourceManager == null");
                }

                CultureInfo cultureInfo = new CultureInfo(_applicationObject.LocaleID);
                string resourceName;
                // Chinese cultures use the parent culture's full name instead of the two-letter
                // code, so the simplified and traditional variants look up different keys.
                if (cultureInfo.TwoLetterISOLanguageName == "zh")
                {
                    CultureInfo parentCultureInfo = cultureInfo.Parent;
                    resourceName = parentCultureInfo.Name + "Tools";
                }
                else
                {
                    resourceName = cultureInfo.TwoLetterISOLanguageName + "Tools";
                }

                TraceLog.WriteLog("resourceName: " + resourceName);

                // GetString returns null for a key with no entry, and that null is returned to the
                // caller unchanged.
                toolsMenuName = resourceManager.GetString(resourceName);
            }
            catch (Exception ex)
            {
                TraceLog.WriteLog("GetToolsMenuName exception: " + ex.ToString());

                // An unknown LocaleID or a missing resource set lands here, and the English
                // caption "Tools" is used.
                toolsMenuName = "Tools";
            }

            TraceLog.WriteLog("toolsMenuName=" + toolsMenuName);

            return toolsMenuName;
        }

        /// <summary>
        /// Returns the add-in's popup on the main menu bar, creating it if no control has its
        /// caption. A new popup goes directly after the Tools menu when that menu is found by its
        /// localized caption, and at the end of the menu bar otherwise.
        /// </summary>
        private CommandBarControl GetOrCreateDropdownMenu(CommandBar menuBarCommandBar)
        {
            CommandBarControl toolsCommandBar;

            try
            {
                // The code relies on this lookup throwing when no control has the caption; that
                // exception is what leads into the creation path.
                toolsCommandBar = menuBarCommandBar.Controls[DBMLEDMXToolsMenuName];
                TraceLog.WriteLog("Retrieved DBML/EDMX Tools");
            }
            catch (Exception ex)
            {
                CommandBarControl toolsMenuCommandBar = null;
                try
                {
                    string toolsMenuName = GetToolsMenuName();
                    toolsMenuCommandBar = menuBarCommandBar.Controls[toolsMenuName];
                }
                catch (Exception cex)
                {
                    TraceLog.WriteLog("Couldn't get reference to tools menu." + cex.ToString());

                    string allControls = string.Empty;
                    // For diagnostics only: when the Tools menu cannot be found, logs the
                    // accessible name and caption of every menu-bar control.
                    foreach (CommandBarControl control in menuBarCommandBar.Controls)
                    {
                        allControls += control != null ? control.accName + "/" + control.Caption + ", " : "[null], ";
                    }

                    TraceLog.WriteLog("menu bar controls: " + allControls);
                }

                // we don't care where we are - this menu item needs to be there! Either at the best location, or at the end of the window if the expected menu is not located..
                if (toolsMenuCommandBar == null)
                {
                    // Missing.Value for the position appends the popup at the end of the bar. The
                    // final true makes it a temporary control, which the host discards when it
                    // closes.
                    toolsCommandBar = menuBarCommandBar.Controls.Add(MsoControlType.msoControlPopup, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, true);
                }
                else
                {
                    // Index + 1 inserts the popup right after the Tools menu. Example: Tools at
                    // index 6 puts the popup at 7, and menus from 7 onward move one place right.
                    toolsCommandBar = menuBarCommandBar.Controls.Add(MsoControlType.msoControlPopup, System.Reflection.Missing.Value, System.Reflection.Missing.Value, toolsMenuCommandBar.Index + 1, true);
                }
                // This caption is what the lookup at the top of this method finds on the next
                // call.
                toolsCommandBar.Caption = DBMLEDMXToolsMenuName;
                toolsCommandBar.Visible = true;

                TraceLog.WriteLog("Created DBML/EDMX Tools");
            }
            return toolsCommandBar;
        }

        /// <summary>
        /// Returns or registers the DBML rename command, menu or toolbar copy. Exec runs
        /// DBMLNamingConventions.RenameEntities for it when a .dbml document is active.
        /// </summary>
        private Command GetOrCreateDBMLRenameCommand(bool toolbarButton)
        {
            string suffix = toolbarButton ? "tb" : string.Empty;
            Commands2 commands = (Commands2)_applicationObject.Commands;
            
                try
                {
                    return commands.Item(AddinProgID + "." + DBMLRenameCommandName + suffix, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    string caption = "Standardize Linq-to-SQL class and member names";
                    string description = "Applies dotnet naming convention rules to entity and member names, removing underscores and using title case where applicable.";

                    return commands.AddNamedCommand2(_addInInstance, DBMLRenameCommandName + suffix,
                        toolbarButton ? string.Empty : caption,
                        toolbarButton ? caption : description,
                        true, 1, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, 
                        toolbarButton ? 1 : (int)(vsCommandStyle.vsCommandStylePictAndText),
                        vsCommandControlType.vsCommandControlTypeButton);
                }

        }

        /// <summary>
        /// Returns or registers the DBML sync command. Exec calls SyncDBMLToDatabase with both
        /// flags false for it.
        /// </summary>
        private Command GetOrCreateDBMLSyncCommand(bool toolbarButton)
        {
            string suffix = toolbarButton ? "tb" : string.Empty;
            Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    return commands.Item(AddinProgID + "." + DBMLSyncCommandName + suffix, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    string caption = "Update Linq-to-SQL diagram from database";
                    string description = "Synchronizes the Linq-to-SQL diagram with the database using the default db connection.";

                    return commands.AddNamedCommand2(_addInInstance, DBMLSyncCommandName + suffix,
                        toolbarButton ? string.Empty : caption,
                        toolbarButton ? caption : description,
                        true, 1, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, 
                        toolbarButton ? 1 : (int)(vsCommandStyle.vsCommandStylePictAndText),
                        vsCommandControlType.vsCommandControlTypeButton);
                }
        }

        /// <summary>
        /// Returns or registers the DBML documentation command. Exec calls
        /// SchemaDocumentation.UpdateDBMLDocumentation for it without a strong-name check.
        /// </summary>
        private Command GetOrCreateDBMLDocCommand(bool toolbarButton)
        {
            string suffix = toolbarButton ? "tb" : string.Empty;
            Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    return commands.Item(AddinProgID + "." + DBMLDocumentationCommandName + suffix, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    string caption = "Update Linq-to-SQL documentation from database";
                    string description = "Updates the Linq-to-SQL generated classes with table and column descriptions from the database.";

                    return commands.AddNamedCommand2(_addInInstance, DBMLDocumentationCommandName + suffix,
                        toolbarButton ? string.Empty : caption,
                        toolbarButton ? caption : description,
                        true, 1, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, 
                        toolbarButton ? 1 : (int)(vsCommandStyle.vsCommandStylePictAndText),
                        vsCommandControlType.vsCommandControlTypeButton);
                }
        }

        /// <summary>
        /// Has the WaitCallback signature and ignores its state argument. It opens a web page and
        /// runs the update check on the calling thread, the same two steps OnConnection takes after
        /// a failed strong-name check.
        /// </summary>
        private static void Fail(object state)
        {
            System.Diagnostics.Process.Start("http://www.microsoft.com/genuine/validate");
            VersionChecker.CheckForUpdates(null);
        }

        /// <summary>
        /// Returns or registers the DBML required/optional command. Exec passes the active .dbml
        /// document to OptionalRequired.GenerateOptionalRequired.
        /// </summary>
        private Command GetOrCreateDBMLOptionalRequiredCommand(bool toolbarButton)
        {
            string suffix = toolbarButton ? "tb" : string.Empty;
            Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    return commands.Item(AddinProgID + "." + DBMLGenerateRequiredOptionalInterface + suffix, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    string caption = "Generate Required/Optional interfaces";
                    string description = "Generates interfaces with optional/required members for each entity class, and accessor properties for those interfaces.";

                    return commands.AddNamedCommand2(_addInInstance, DBMLGenerateRequiredOptionalInterface + suffix,
                        toolbarButton ? string.Empty : caption,
                        toolbarButton ? caption : description,
                        true, 1, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, 
                        toolbarButton ? 1 : (int)(vsCommandStyle.vsCommandStylePictAndText),
                        vsCommandControlType.vsCommandControlTypeButton);
                }
        }

        /// <summary>
        /// Returns or registers the UpdateCheck command. Exec calls
        /// UpdateCheckChanger.ChangeUpdateCheck for it when a .dbml document is active.
        /// </summary>
        private Command GetOrCreateDBMLChangeUpdateCheckCommand(bool toolbarButton)
        {
            string suffix = toolbarButton ? "tb" : string.Empty;
            Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    return commands.Item(AddinProgID + "." + DBMLChangeUpdateCheck + suffix, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    string caption = "Change UpdateCheck settings";
                    string description = "Change the UpdateCheck setting (concurrency mode) model-wide.";

                    return commands.AddNamedCommand2(_addInInstance, DBMLChangeUpdateCheck + suffix,
                        toolbarButton ? string.Empty : caption,
                        toolbarButton ? caption : description,
                        true, 1, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, 
                        toolbarButton ? 1 : (int)(vsCommandStyle.vsCommandStylePictAndText),
                        vsCommandControlType.vsCommandControlTypeButton);
                }
        }

        // edmx handling methods/commands:

        private Command GetOrCreateEDMXOptionalRequiredCommand()
        {
            // The EDMX registrations use the menu-style arguments directly, with caption as text,
            // description as tooltip and the picture-and-text style, since there is no toolbar
            // copy.
            Commands2 commands = (Commands2)_applicationObject.Commands;
            try
            {
                return commands.Item(AddinProgID + "." + EDMXGenerateRequiredOptionalInterface, -1);
            }
            catch
            {
                object[] contextGUIDS = new object[] { };
                return commands.AddNamedCommand2(_addInInstance, EDMXGenerateRequiredOptionalInterface, "Generate Required/Optional interfaces", "Generates interfaces with optional/required members for each entity class, and accessor properties for those interfaces.", true, 1, ref contextGUIDS,
                    (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, (int)(vsCommandStyle.vsCommandStylePictAndText),
                    vsCommandControlType.vsCommandControlTypeButton);
            }
        }

        /// <summary>
        /// Returns or registers the complex type extractor. Exec opens ComplexTypeExtractor for the
        /// active .edmx document.
        /// </summary>
        private Command GetOrCreateEDMXComplexTypeExtractorCommand()
        {
            Commands2 commands = (Commands2)_applicationObject.Commands;
            try
            {
                return commands.Item(AddinProgID + "." + EDMXComplexTypeExtractor, -1);
            }
            catch
            {
                object[] contextGUIDS = new object[] { };
                return commands.AddNamedCommand2(_addInInstance, EDMXComplexTypeExtractor, "Extract Complex Types", "Generate complex types from commonly occuring entity class members.", true, 1, ref contextGUIDS,
                    (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, (int)(vsCommandStyle.vsCommandStylePictAndText),
                    vsCommandControlType.vsCommandControlTypeButton);
            }
        }

        /// <summary>
        /// Returns or registers the model comparer command. OnConnection also overrides its caption
        /// and tooltip on the menu control it adds.
        /// </summary>
        private Command GetOrCreateEDMXModelSyncCommand()
        {
            Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    return commands.Item(AddinProgID + "." + EDMXModelSync, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    return commands.AddNamedCommand2(_addInInstance, EDMXModelSync, "Model Comparer...", "Compare the model with the underlying database schema and find differences between DB<->SSDL<->CSDL", true, 1, ref contextGUIDS,
                        (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, (int)(vsCommandStyle.vsCommandStylePictAndText),
                        vsCommandControlType.vsCommandControlTypeButton);
                }
        }

        /// <summary>
        /// Returns or registers the DBML compare command. Exec calls SyncDBMLToDatabase with true
        /// and false for it.
        /// </summary>
        private Command GetOrCreateDBMLCompareCommand(bool toolbarButton)
        {
            string suffix = toolbarButton ? "tb" : string.Empty;
            Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    return commands.Item(AddinProgID + "." + DBMLCompareCommandName + suffix, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    string caption = "Compare Linq-to-SQL diagram with database";
                    string description = "Compares DBML with the database using the default db connection.";

                    return commands.AddNamedCommand2(_addInInstance, DBMLCompareCommandName + suffix,
                        toolbarButton ? string.Empty : caption,
                        toolbarButton ? caption : description,
                        true, 1, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, 
                        toolbarButton ? 1 : (int)(vsCommandStyle.vsCommandStylePictAndText),
                        vsCommandControlType.vsCommandControlTypeButton);
                }
        }

        /// <summary>
        /// Returns or registers the DBML DDL command. Exec calls SyncDBMLToDatabase with both flags
        /// true for it.
        /// </summary>
        private Command GetOrCreateDBMLGenerateDDLCommand(bool toolbarButton)
        {
            string suffix = toolbarButton ? "tb" : string.Empty;
            Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    return commands.Item(AddinProgID + "." + DBMLGenerateDDLCommandName + suffix, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    string caption = "Generate SQL-DDL script with model <-> db differences";
                    string description = "Compares DBML with the database using the default db connection, and generates a SQL-DDL script for updating the database with the differences.";

                    return commands.AddNamedCommand2(_addInInstance, DBMLGenerateDDLCommandName + suffix,
                        toolbarButton ? string.Empty : caption,
                        toolbarButton ? caption : description,
                        true, 1, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, 
                        toolbarButton ? 1 : (int)(vsCommandStyle.vsCommandStylePictAndText),
                        vsCommandControlType.vsCommandControlTypeButton);
                }
        }

        /// <summary>
        /// Returns or registers the explorer command. QueryStatus reports this name invisible.
        /// </summary>
        private Command GetOrCreateDBMLExplorerCommand()
        {
            Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    return commands.Item(AddinProgID + "." + DBMLExplorerCommandName, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    return commands.AddNamedCommand2(_addInInstance, DBMLExplorerCommandName, "Linq-to-SQL Model Explorer",
                        "Browse Linq-to-SQL models and important database object information simultaneously.", true, 1, ref contextGUIDS,
                        (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, (int)vsCommandStyle.vsCommandStylePictAndText,
                        vsCommandControlType.vsCommandControlTypeButton);
                }
        }

        // edmx/db handling methods/commands:

        private Command GetOrCreateEDMXRenameCommand()
        {
            // Returns or registers the EDMX rename command. Exec calls
            // EDMXNamingConventions.RenameEntities for it after the strong-name check.
            Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    return commands.Item(AddinProgID + "." + EDMXRenameCommandName, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    return commands.AddNamedCommand2(_addInInstance, EDMXRenameCommandName, "Standardize ADO.NET Entity Data Model class and member names",
                        "Applies dotnet naming convention rules to entity and member names, removing underscores and using title case where applicable.", true, 1, ref contextGUIDS,
                        (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, (int)vsCommandStyle.vsCommandStylePictAndText,
                        vsCommandControlType.vsCommandControlTypeButton);
                }
        }

        /// <summary>
        /// Returns or registers the EDMX documentation command. Exec calls
        /// SchemaDocumentation.UpdateEDMXDocumentation for it.
        /// </summary>
        private Command GetOrCreateEDMXDocCommand()
        {
            Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    return commands.Item(AddinProgID + "." + EDMXDocumentationCommandName, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    return commands.AddNamedCommand2(_addInInstance, EDMXDocumentationCommandName, "Update ADO.NET Entity Data Model documentation from database",
                        "Updates the model's documentation properties with table and column descriptions from the database.", true, 1, ref contextGUIDS,
                        (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, (int)vsCommandStyle.vsCommandStylePictAndText,
                        vsCommandControlType.vsCommandControlTypeButton);
                }
        }

        /// <summary>
        /// Returns or registers the EDMX cleanup command. Exec first offers the model comparer and
        /// calls EDMXCleanup only on No.
        /// </summary>
        private Command GetOrCreateEDMXCleanupCommand()
        {
            Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    return commands.Item(AddinProgID + "." + EDMXCleanupCommandName, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    return commands.AddNamedCommand2(_addInInstance, EDMXCleanupCommandName, "Cleanup SSDL/MSL/CSDL", "Cleans up orphaned/unmapped entities in SSDL, MSL, and CSDL.", true, 1, ref contextGUIDS,
                        (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, (int)vsCommandStyle.vsCommandStylePictAndText,
                        vsCommandControlType.vsCommandControlTypeButton);
                }
        }

        /// <summary>
        /// Returns or registers the new-database DDL command. Exec offers the model comparer first
        /// and otherwise calls GenerateDDL with true.
        /// </summary>
        private Command GetOrCreateEDMXGenerateDDLNewCommand()
        {
            Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    return commands.Item(AddinProgID + "." + EDMXGenerateDDLNew, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    return commands.AddNamedCommand2(_addInInstance, EDMXGenerateDDLNew, "Generate SQL-DDL (New Database)", "Generates SQL-DDL script for creating a new database based on the SSDL model.", true, 1, ref contextGUIDS,
                        (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, (int)vsCommandStyle.vsCommandStylePictAndText,
                        vsCommandControlType.vsCommandControlTypeButton);
                }
        }

        /// <summary>
        /// Returns or registers the diff DDL command. QueryStatus reports it invisible, and Exec
        /// would call GenerateDDL with false.
        /// </summary>
        private Command GetOrCreateEDMXGenerateDDLDiffCommand()
        {
            Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    return commands.Item(AddinProgID + "." + EDMXGenerateDDLDiff, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    return commands.AddNamedCommand2(_addInInstance, EDMXGenerateDDLDiff, "Generate SQL-DDL (diff)", "Generates SQL-DDL script with differences between the SSDL model and the underlying database.", true, 1, ref contextGUIDS,
                        (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusInvisible, (int)vsCommandStyle.vsCommandStylePictAndText,
                        vsCommandControlType.vsCommandControlTypeButton);
                }
        }

        // common handling methods/commands:
        private Command GetOrCreateLicenseCommand()
        {
            // Returns or registers the register-license command, initially enabled. QueryStatus
            // later reports it invisible.
            Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    return commands.Item(AddinProgID + "." + RegisterLicenseCommandName, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    return commands.AddNamedCommand2(_addInInstance, RegisterLicenseCommandName, "Register/Activate License for Garbelio DBML/EDMX Tools",
                        "Register/activate a license for the DBML add-in. Licenses can be purchased from http://www.dbmltools.example/.", true, 1, ref contextGUIDS,
                        (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled, (int)vsCommandStyle.vsCommandStylePictAndText,
                        vsCommandControlType.vsCommandControlTypeButton);
                }
        }

        /// <summary>
        /// Returns or registers the change-license command. Exec opens the same license window as
        /// the register command.
        /// </summary>
        private Command GetOrCreateLicenseChangeCommand()
        {
            Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    return commands.Item(AddinProgID + "." + ChangeLicenseCommandName, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    return commands.AddNamedCommand2(_addInInstance, ChangeLicenseCommandName, "Change License for Garbelio DBML/EDMX Tools",
                        "Change the active a license for the Garbelio DBML/EDMX Tools add-in.", true, 1, ref contextGUIDS,
                        (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled, (int)vsCommandStyle.vsCommandStylePictAndText,
                        vsCommandControlType.vsCommandControlTypeButton);
                }
        }

        /// <summary>
        /// Returns or registers the support command. QueryStatus keeps it enabled for any document.
        /// </summary>
        private Command GetOrCreateSupportForumCommand()
        {
            Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    return commands.Item(AddinProgID + "." + SupportForumCommandName, -1);
                }
                catch
                {
                    object[] contextGUIDS = new object[] { };
                    return commands.AddNamedCommand2(_addInInstance, SupportForumCommandName, "Online Support Forum",
                        "Go to the support forum for Garbelio DBML/EDMX Tools", true, 1, ref contextGUIDS,
                        (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled, (int)vsCommandStyle.vsCommandStylePictAndText,
                        vsCommandControlType.vsCommandControlTypeButton);
                }
        }

        /// <summary>
        /// Returns or registers the about command. Exec shows the about dialog for it.
        /// </summary>
        private Command GetOrCreateAboutBoxCommand()
        {
            Commands2 commands = (Commands2)_applicationObject.Commands;
            try
            {
                return commands.Item(AddinProgID + "." + AboutBoxCommandName, -1);
            }
            catch
            {
                object[] contextGUIDS = new object[] { };
                return commands.AddNamedCommand2(_addInInstance, AboutBoxCommandName, "About Garbelio DBML/EDMX Tools",
                    "Show version details for Garbelio DBML/EDMX Tools", true, 1, ref contextGUIDS,
                    (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled, (int)vsCommandStyle.vsCommandStylePictAndText,
                    vsCommandControlType.vsCommandControlTypeButton);
            }
        }


        #endregion Handling methods for the add-ins

    }
}
