/*
 * Declares the state of a Windows Forms dialog class: the controls it owns, three tree views each
 * paired with a string-keyed node dictionary, and fields for settings, comparison state, report
 * text and threading. The class is partial, so these fields are shared with the other parts of the
 * same class.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using System.ComponentModel;
using GarbelioEDMXTools;
using System.Xml.XPath;
using System.Threading;

namespace IxroTro
{
    internal partial class EDMXModelComparerDialog : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splMain;
        private System.Windows.Forms.Label lblDatabase;
        private System.Windows.Forms.TreeView tvwDatabase;
        private System.Windows.Forms.SplitContainer splModel;
        private System.Windows.Forms.Button btnDBIgnore;
        private System.Windows.Forms.Button btnDBUpdateDB;
        private System.Windows.Forms.Button btnDBUpdateModel;
        private System.Windows.Forms.Label lblStorageModel;
        private System.Windows.Forms.TreeView tvwSSDL;
        private System.Windows.Forms.Button btnSSDLUpdateDB;
        private System.Windows.Forms.Button btnSSDLIgnore;
        private System.Windows.Forms.Button btnSSDLUpdateSSDL;
        private System.Windows.Forms.Button btnSSDLUpdateCSDL;
        private System.Windows.Forms.Label lblCSDL;
        private System.Windows.Forms.Button btnCSDLIgnore;
        private System.Windows.Forms.Button btnCSDLUpdateCSDL;
        private System.Windows.Forms.Button btnCSDLUpdateSSDL;
        private System.Windows.Forms.TreeView tvwCSDL;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.ImageList imlTreeIcons;
        private System.Windows.Forms.Button btnSettings;
        private System.Windows.Forms.Button btnNamingRules;
        private System.Windows.Forms.TabControl tabMain;
        private System.Windows.Forms.TabPage tpDifferences;
        private System.Windows.Forms.TabPage tpReports;
        private System.Windows.Forms.WebBrowser brwReportViewer;
        private System.Windows.Forms.Label lblReportDescription;
        private System.Windows.Forms.ComboBox ddlReportTemplate;
        private System.Windows.Forms.Label lblSelectReport;
        private System.Windows.Forms.Button btnPrintReport;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.ComboBox ddlInheritanceStrategy;
        private System.Windows.Forms.ProgressBar pbMarquee;

        /// <summary>
        /// Holds a SynchronizationContext, the standard type for posting or sending work to the
        /// thread it belongs to.
        /// </summary>
        private SynchronizationContext _uiContext;
        private System.Threading.Thread _uiThread;

        /// <summary>
        /// Both flags start false, as bool fields do by default, until the code assigns them.
        /// </summary>
        private bool _dbSchemaLoaded;
        private bool _modelLoaded;

        private string _dbServerName;
        private string _dbName;
        private string _dbCollation;

        private bool _comparingSchemaToModel;
        private bool _comparingSchemaToSchema;

        private EDMXModelSchemaComparer _schemaComparer;

        private IxroTro.DDLProvider.GarbelioSQLDDLProvider _ddlProvider;

        /// <summary>
        /// Each dictionary maps a string key to a TreeNode, so a node can be found without walking
        /// its tree. The Add method throws on a duplicate key, while the indexer overwrites the
        /// existing entry.
        /// </summary>
        private Dictionary<string, TreeNode> _dbNodes;
        private Dictionary<string, TreeNode> _ssdlNodes;
        private Dictionary<string, TreeNode> _csdlNodes;

        private EDMXCompareOptions _compareOptions;

        private NamePreferences _namePreferences;

        private ModelComparerSettings _settings;

        private EDMXModelDiffReport _modelDiffReport;

        private ContextMenu _ssdlRootContextMenu;
        private ContextMenu _csdlRootContextMenu;
        private ContextMenu _inferFKsMenu;

        private int _tvfMessageCount;
        /// <summary>
        /// Written with its full namespace because both System.Windows.Forms and System.Threading
        /// are imported and each defines a Timer type. A bare Timer would not compile because the
        /// name is ambiguous.
        /// </summary>
        private System.Windows.Forms.Timer _loadAnimationTimer;

        /// <summary>
        /// Keeping the handler delegates in fields lets the same instances that were subscribed be
        /// removed later with -=.
        /// </summary>
        private EventHandler<StatusEventArgs> _statusMessageHandler;
        private EventHandler<LogEventArgs> _logMessageHandler;
        private EventHandler<DDLEventArgs> _ddlMessageHandler;

        private string _reportTitle;
        private string _reportHTML;
    }
}
