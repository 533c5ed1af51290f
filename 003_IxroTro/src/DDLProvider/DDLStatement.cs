/*
 * Holds the schema, table and comment text that each concrete statement reads when it renders
 * itself.
 */
namespace IxroTro.DDLProvider
{
  abstract class DDLStatement : DDLCodeElement
  {
    public string SchemaName { get; set; }
    public string TableName { get; set; }
    public string CommentText { get; set; }
  }
}
