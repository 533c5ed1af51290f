#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using System.Windows.Forms;


#endregion


namespace IxroTro
{
	/// <summary>
	/// This class handles loading and storing configuration settings for the AddIn,
	/// such as options.
	/// </summary>
	public class AddinSettings
	{
	    private static bool _movedSettingFiles = false;
	    private static object _moveSettingFilesLock = new object();


        internal static void MoveAddinSettingFiles()
        {
            try
            {
                // The lock and flag make the move run at most once per process, even with
                // concurrent callers.
                lock (_moveSettingFilesLock)
                {
                    if (_movedSettingFiles) return;


                    string appDataFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "garbelio");
                    if (!Directory.Exists(appDataFolder))
                        Directory.CreateDirectory(appDataFolder);

                    Assembly assembly = Assembly.GetExecutingAssembly();
                    string assemblyFileName = Path.GetFileName(assembly.Location);
                    // Old files sat in the Visual Studio 2010 Addins folder under My Documents and
                    // were named after this assembly's file.
                    string addinsFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Visual Studio 2010\\Addins");
                    string oldFileBase = Path.Combine(addinsFolder, assemblyFileName);


                    // Two sources map to the same .lic destination; the later entry deletes
                    // whatever the first moved there, so if both exist the
                    // DradeTec.dll.lic file is the one kept.
                    var filesToMove = new List<Tuple<string, string>>()

                    {
                        new Tuple<string, string>(
                            oldFileBase + ".lic",
                            Path.Combine(appDataFolder, "GarbelioDBMLEDMXTools.lic")
                            ),
                        new Tuple<string, string>(
                            oldFileBase + ".cfg",
                            Path.Combine(appDataFolder, "GarbelioDBMLEDMXTools2010.cfg")
                            ),
                        new Tuple<string, string>(
                            oldFileBase + ".enableLog",
                            Path.Combine(appDataFolder, "GarbelioDBMLEDMXTools2010.enableLog")
                            ),
                        new Tuple<string, string>(
                            oldFileBase + ".versionCheck",
                            Path.Combine(appDataFolder, "GarbelioDBMLEDMXTools.versionCheck")
                            ),
                        new Tuple<string, string>(
                            Path.Combine(addinsFolder, "DradeTec.dll.lic"),
                            Path.Combine(appDataFolder, "GarbelioDBMLEDMXTools.lic")
                            )
                    };


                    foreach (var file in filesToMove)
                    {
                        // Only files still at the old location are moved, so running again moves
                        // nothing more.
                        if (File.Exists(file.Item1))
                        {
                            // we didn't start with this system, so things may be unpredictable

                            if (File.Exists(file.Item2))
                            {
                                // destination file exists. try to delete, if it fails that's life
                                try
                                {
                                    file.Item2.MakeFileWriteable();

                                    // If this delete fails the File.Move below throws because the
                                    // destination exists, that is swallowed too, and the old file
                                    // stays where it is.
                                    File.Delete(file.Item2);
                                }
                                catch { }
                            }



                            try
                            {
                                // License files may be read-only. Move, then restore the attributes
                                var originalAttributes = file.Item1.MakeFileWriteable();
                                File.Move(file.Item1, file.Item2);
                                file.Item2.SetAttributes(originalAttributes);
                            }
                            catch { }
                        }
                    }

                    // Set only after the loop; an exception before it, such as from
                    // CreateDirectory, is swallowed by the outer catch and leaves the flag false,
                    // so a later call tries again.
                    _movedSettingFiles = true;
                }
            }
            catch
            {
            }
        }


        static AddinSettings _settings = null;
        /// <summary>
        /// Gets hold of the current settings for the Addin, loads the settings if currently not loaded.
        /// </summary>
        internal static AddinSettings Settings
        {
            get
            {
                // Loaded on first access; Load assigns _settings on every path, including when the
                // file is missing or unreadable.
                if (_settings == null)
                    Load();
                return _settings;
            }

            private set { /* to create the correct static properties for XML serialization */ }
        }


        /// <summary>
        /// Look for (and load) stored configuration settings.
        /// </summary>
        internal static void Load()
		{
            // Must match the path in Save and the .cfg destination in MoveAddinSettingFiles.
            string appDataFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "garbelio");
            string settingsFile = Path.Combine(appDataFolder, "GarbelioDBMLEDMXTools2010.cfg");


            if (File.Exists(settingsFile))
            {
                FileStream fsReadXml = null;

                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(AddinSettings));

                    fsReadXml = new FileStream(settingsFile, FileMode.Open, FileAccess.Read);

                    _settings = (AddinSettings)ser.Deserialize(fsReadXml);

                    fsReadXml.Close();
                    // Clearing the reference after Close stops the finally block from closing the
                    // stream twice.
                    fsReadXml = null;
                }
                catch
                {
                    // A corrupt or unreadable file falls back to defaults, which the next Save
                    // writes over it.
                    _settings = GetDefaultSettings();
                }
                finally
                {
                    if (fsReadXml != null)
                        fsReadXml.Close();
                }
			}
			else
			{
				// use defaults
                _settings = GetDefaultSettings();
			}
		}


        private static AddinSettings GetDefaultSettings()
        {
            return new AddinSettings()
            {
                ToolbarVisible = true
            };
        }


        /// <summary>
        /// Stores the current configuration settings to a file in the user's AppData folder.
        /// </summary>
        internal static void Save()
		{
            // Does nothing until Settings or Load has created _settings.
            if (_settings != null)
            {
                string appDataFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "garbelio");
                string settingsFile = Path.Combine(appDataFolder, "GarbelioDBMLEDMXTools2010.cfg");


                FileStream fsReadXml = null;

                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(AddinSettings));

                    // FileMode.Create replaces any existing file; the folder is not created here,
                    // so if it is missing this throws, the catch drops the error and nothing is
                    // saved.
                    fsReadXml = new FileStream(settingsFile, FileMode.Create, FileAccess.Write);
                    ser.Serialize(fsReadXml, _settings);
                    fsReadXml.Flush();
                    fsReadXml.Close();
                    fsReadXml = null;
                }
                catch { }
                finally
                {
                    if (fsReadXml != null)
                    {
                        fsReadXml.Flush();
                        fsReadXml.Close();
                    }
                }
            }
		}


		#region Public properties / Configuration


		/// <summary>
		/// Is the tool button visible or not
		/// </summary>
		public bool ToolbarVisible { get; set; }


        /// <summary>
        /// Magic string so we know that we're dealing with valid settings.
        /// </summary>
        public string AppName {
            // The setter ignores its value, so a loaded file always reports this constant whatever
            // its XML holds.
            get { return "Garbelio DBML/EDMX Tools 2010"; }
            set
            {
                /* to create the correct static properties for XML serialization */
            }
        }


        private ModelComparerSettings _modelComparer;
        public ModelComparerSettings ModelComparer
        {
            get
            {
                // Created on demand so callers get an object even when the stored XML has no
                // ModelComparer element.
                if (_modelComparer == null)
                    _modelComparer = new ModelComparerSettings() { UseState = false };
                return _modelComparer;
            }
            set { _modelComparer = value; }
        }

		#endregion
    }

    /// <summary>
    /// Window position, size and state, stored as part of AddinSettings.
    /// </summary>
    public class ModelComparerSettings
    {
        public bool UseState { get; set; }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public FormWindowState WindowState { get; set; }
    }
}
