/*
 * Keeps one process-wide settings object that is read lazily from an XML file in the garbelio
 * folder under local application data and written back by Save. MoveAddinSettingFiles is a
 * one-time migration that moves the license, config, log-switch and version-check files from the
 * add-in folder under the user's Documents into that folder, renaming them on the way. Load falls
 * back to defaults when the file is missing or cannot be read, so reading Settings yields default
 * values rather than an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;

namespace DradeTec
{
	/// <summary>
	/// Persisted with XmlSerializer to a .cfg file in the "garbelio" folder under local application
	/// data.
	/// </summary>
	public class AddinSettings
	{
		/// <summary>
		/// Set only after the whole migration loop finishes, under the lock, so later calls skip
		/// the work. If something throws before that point, such as creating the folder, the flag
		/// stays false and the next call retries.
		/// </summary>
		private static bool _movedSettingFiles = false;
		private static object _moveSettingFilesLock = new object();
		internal static void MoveAddinSettingFiles()
		{
			try
			{
				lock (_moveSettingFilesLock)
				{
					if (!_movedSettingFiles)
					{
						string localAppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "garbelio");
						if (!Directory.Exists(localAppDataFolder))
						{
							Directory.CreateDirectory(localAppDataFolder);
						}

						Assembly executingAssembly = Assembly.GetExecutingAssembly();
						string executingAssemblyName = Path.GetFileName(executingAssembly.Location);
						// Source files sit beside the add-in assembly's file name in the Addins
						// folder under the user's Documents (Personal) folder. Their names keep
						// the assembly's extension, so an assembly X.dll gives the source file
						// X.dll.cfg.
						string addinFolderName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Visual Studio 2008\\Addins");
						string fullExecutingAssemblyName = Path.Combine(addinFolderName, executingAssemblyName);

						List<KeyValuePair<string, string>> settingFilesToMove = new List<KeyValuePair<string, string>>()
							{
								// Source, Target
								new KeyValuePair<string, string>(fullExecutingAssemblyName + ".lic", Path.Combine(localAppDataFolder, "GarbelioDBMLEDMXTools.lic")),
								new KeyValuePair<string, string>(fullExecutingAssemblyName + ".cfg", Path.Combine(localAppDataFolder, "GarbelioDBMLEDMXTools2008.cfg")),
								new KeyValuePair<string, string>(fullExecutingAssemblyName + ".enableLog", Path.Combine(localAppDataFolder, "GarbelioDBMLEDMXTools2008.enableLog")),
								new KeyValuePair<string, string>(fullExecutingAssemblyName + ".versionCheck", Path.Combine(localAppDataFolder, "GarbelioDBMLEDMXTools.versionCheck"))
							};

						foreach (KeyValuePair<string, string> kvp in settingFilesToMove)
						{
							if (File.Exists(kvp.Key))
							{
								if (File.Exists(kvp.Value))
								{
									// If the file already exists in the target folder: delete it if we can. If we can't, the move below fails and the old file stays.
									try
									{
										IOExtensions.MakeFileWriteable(kvp.Value);
										File.Delete(kvp.Value);
									}
									catch { }
								}

								try
								{
									// The moved file keeps the same attributes as the source file.
									System.Nullable<FileAttributes> fileAttributes = IOExtensions.MakeFileWriteable(kvp.Key);
									File.Move(kvp.Key, kvp.Value);
									IOExtensions.SetAttributes(kvp.Value, fileAttributes);
								}
								catch { }
							}
						}

						_movedSettingFiles = true;
					}
				}

			}
			catch
			{
			}
		}

		private static AddinSettings _settings = null;
		/// <summary>
		/// Loads on first access. The setter ignores assigned values, so the instance can only be
		/// replaced through Load.
		/// </summary>
		internal static AddinSettings Settings
		{
			get
			{
				if (_settings == null) { Load(); }
				return _settings;
			}
			set { }
		}

		internal static void Load()
		{
			string localAppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "garbelio");
			string settingsFile = Path.Combine(localAppDataFolder, "GarbelioDBMLEDMXTools2008.cfg");

			// A missing file, or any read or deserialization failure, yields defaults with the
			// toolbar visible. The file is not rewritten until Save runs.
			if (File.Exists(settingsFile))
			{
				FileStream fs = null;
				try
				{
					XmlSerializer xmlFormatter = new XmlSerializer(typeof(AddinSettings));

					fs = new FileStream(settingsFile, FileMode.Open, FileAccess.Read);
					_settings = (AddinSettings)xmlFormatter.Deserialize(fs);
					// Closing and nulling the stream here means the finally block closes it only
					// when deserialization threw.
					fs.Close();
					fs = null;
				}
				catch
				{
					_settings = GetDefaultSettings();
				}
				finally
				{
					if (fs != null) { fs.Close(); }
				}
			}
			else
			{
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

		internal static void Save()
		{
			// Does nothing until Settings or Load has created the instance.
			if (_settings != null)
			{
				string localAppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "garbelio");
				string settingsFile = Path.Combine(localAppDataFolder, "GarbelioDBMLEDMXTools2008.cfg");

				FileStream fs = null;
				try
				{
					XmlSerializer xmlFormatter = new XmlSerializer(typeof(AddinSettings));

					// FileMode.Create truncates an existing file, so each save replaces the whole
					// XML document. Exceptions from serialization are swallowed.
					fs = new FileStream(settingsFile, FileMode.Create, FileAccess.Write);
					xmlFormatter.Serialize(fs, _settings);

					fs.Flush();
					fs.Close();
					fs = null;
				}
				catch
				{

				}
				finally
				{
					if (fs != null) 
					{ 
						fs.Flush();
						fs.Close(); 
					}
				}
			}
		}

		public Boolean ToolbarVisible
		{
			get;
			set;
		}

		// Don't change.
		public string AppName
		{
			get { return "Garbelio DBML/EDMX Tools"; }
			private set { }
		}

	}
}
