/*
 * Stores the table and procedure names for a model in an XML sidecar file next to the model.
 * GetSchemaInfo reads that file, or returns an empty instance if it is missing or unreadable. Save
 * writes it, temporarily lifting file attributes such as read-only and then restoring them. Delete
 * removes it, ignoring errors. The sidecar path is always the model path with ".schemaInfo"
 * appended.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace IxroTro
{
  public class SchemaInfo
  {
    public SchemaInfo()
    {
      Tables = new List<DBObjectSchema>();
      Procedures = new List<DBObjectSchema>();
    }

    [XmlAttribute]
    public string FileName { get; set; }

    [XmlArray("Tables"), XmlArrayItem("Table")]
    public List<DBObjectSchema> Tables { get; set; }

    [XmlArray("Procedures"), XmlArrayItem("Procedure")]
    public List<DBObjectSchema> Procedures { get; set; }

    public static SchemaInfo GetSchemaInfo(string modelFileName)
    {
      SchemaInfo si = null;

      // For example, "Model.dbml" maps to "Model.dbml.schemaInfo".
      var siFileName = modelFileName + ".schemaInfo";
      try
      {
        if (File.Exists(siFileName))
        {
          var serializer = new XmlSerializer(typeof(SchemaInfo));
          var fs = new FileStream(siFileName, FileMode.Open, FileAccess.Read);
          si = (SchemaInfo)serializer.Deserialize(fs);
          fs.Close();

          si.FileName = siFileName;
        }
        else
        {
          si = new SchemaInfo();
          si.FileName = siFileName;
        }
      }
      catch
      {
        si = new SchemaInfo();
        si.FileName = siFileName;
      }

      return si;

    }

    public string Save(string modelFileName)
    {
      // FileName is recomputed from the argument, replacing any value loaded earlier.
      this.FileName = modelFileName + ".schemaInfo";
      try
      {
        // The returned attributes are reapplied after writing, so the file keeps its original
        // attribute state.
        var currentAttributes = IOExtensions.MakeFileWriteable(FileName);

        var serializer = new XmlSerializer(typeof(SchemaInfo));
        var fs = new FileStream(FileName, FileMode.Create, FileAccess.Write);
        serializer.Serialize(fs, this);
        fs.Flush();
        fs.Close();

        IOExtensions.SetAttributes(FileName, currentAttributes);
        return FileName;
      }
      catch
      {
        MessageBox.Show("Saving schema-info for schema-less mode failed.", AddinSettings.Settings.AppName);
        // A null return tells the caller the save failed, after the user has been shown a message.
        return null;
      }
    }

    public static void Delete(string modelFileName)
    {
      var si = modelFileName + ".schemaInfo";
      try
      {
        IOExtensions.MakeFileWriteable(si);
        File.Delete(si);
      }
      catch
      { }
    }

  }

  /// <summary>
  /// Serialized as a Table or Procedure element whose three properties are XML attributes.
  /// </summary>
  public class DBObjectSchema
  {
    [XmlAttribute]
    public string Name { get; set; }

    [XmlAttribute]
    public string Member { get; set; }

    [XmlAttribute]
    public string Schema { get; set; }

  }

}
