/*
 * Holds documentation options and a database connection string, stored as XML next to a model
 * file. GetPreferences reads that file if it exists and otherwise falls back to
 * GetDefaultPreferences. Save writes the current values back to FileName and can add the file to a
 * project item. FileName is not part of the XML, so whichever factory creates the instance sets
 * it.
 */
using System.IO;
using EnvDTE;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace DradeTec
{
	public class DocumentationPreferences
	{
		/// <summary>
		/// Not serialized; both factory methods set it to the path the instance was loaded from or
		/// will be saved to.
		/// </summary>
		[XmlIgnore]
		public string FileName { get; set; }
		public bool SavePreferences { get; set; }
		public bool SuppressDialog { get; set; }
		public string ConnectString { get; set; }
		public int DBServerVersion { get; set; }
		public bool PersistConnectString { get; set; }

		public bool PrefixEntityDocWithTableName { get; set; }
		public bool PrefixMemberDocWithColumnName { get; set; }

		public bool UseExtendedProperties { get; set; }
		public string ExtendedPropertyName { get; set; }

		public bool UseIndexDefinitions { get; set; }

		public bool StoreAsSummaryComment { get; set; }

		public bool StoreAsAttribute { get; set; }
		public string AttributeName { get; set; }

		/// <summary>
		/// Builds the fallback settings. ConnectString, DBServerVersion and PersistConnectString
		/// keep their type defaults, so the connection string is dropped on save unless a caller
		/// turns persistence on.
		/// </summary>
		public static DocumentationPreferences GetDefaultPreferences(string preferenceFile)
		{
			DocumentationPreferences def = new DocumentationPreferences();
			def.FileName = preferenceFile;
			def.SavePreferences = true;
			def.SuppressDialog = false;
			def.PrefixEntityDocWithTableName = true;
			def.PrefixMemberDocWithColumnName = true;
			def.UseExtendedProperties = true;
			def.ExtendedPropertyName = "MS_Description";
			def.UseIndexDefinitions = true;
			def.StoreAsSummaryComment = true;
			def.StoreAsAttribute = true;
			def.AttributeName = "System.ComponentModel.Description";

			return def;
		}

		public static DocumentationPreferences GetPreferences(string modelFile)
		{
			// For a model file C:\m\A.dbml, the preference path is C:\m\A.dbml.docPrefs.
			string preferenceFile = modelFile + ".docPrefs";
			try
			{
				if (!new FileInfo(preferenceFile).Exists)
					preferenceFile = modelFile + ".docPrefs";

				if (new FileInfo(preferenceFile).Exists)
				{
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(DocumentationPreferences));
					FileStream fileStream = new FileStream(preferenceFile, FileMode.Open, FileAccess.Read);
					XmlReaderSettings readerSettings = new XmlReaderSettings();
					// The reader refuses DTDs and has no resolver, so deserializing cannot pull in
					// external content.
					readerSettings.DtdProcessing = DtdProcessing.Prohibit;
					readerSettings.XmlResolver = null;
					XmlReader xmlReader = XmlReader.Create(fileStream, readerSettings);
					DocumentationPreferences prefs = (DocumentationPreferences)xmlSerializer.Deserialize(xmlReader);
					xmlReader.Close();
					fileStream.Close();
					// FileName is XmlIgnore, so it must be set again after deserializing, or Save
					// would have no target.
					prefs.FileName = preferenceFile;
					return prefs;
				}
				else
					return DocumentationPreferences.GetDefaultPreferences(preferenceFile);
			}
			catch
			{
				// Any read or parse failure returns defaults bound to the same path, so a later
				// Save overwrites the unreadable file.
				return DocumentationPreferences.GetDefaultPreferences(preferenceFile);
			}
		}

		public void Save(ProjectItem projectItem)
		{
			try
			{
				// Unless persistence is requested, the connection details are cleared on this
				// instance itself before writing, so they stay cleared after the call.
				if (!PersistConnectString)
				{
					this.ConnectString = null;
					this.DBServerVersion = (int)IxroTro.DBServerVersion.Unknown;
				}
				// The attributes returned here are reapplied once writing ends.
				var attributes = IOExtensions.MakeFileWriteable(this.FileName);
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(DocumentationPreferences));
				// FileMode.Create truncates an existing file or creates a new one.
				FileStream fileStream = new FileStream(this.FileName, FileMode.Create, FileAccess.Write);
				xmlSerializer.Serialize(fileStream, this);
				fileStream.Flush();
				fileStream.Close();
				IOExtensions.SetAttributes(this.FileName, attributes);
				// The saved file is added to the item's children only when the caller passes an
				// item that has a ProjectItems collection.
				if (projectItem != null && projectItem.ProjectItems != null)
					projectItem.ProjectItems.AddFromFile(this.FileName);
			}
			catch
			{
				// Every failure, including an unwritable path, ends here with a message; no
				// exception reaches the caller.
				MessageBox.Show("Saving documentation preferences failed.", AddinSettings.Settings.AppName);
			}
		}

	}
}
