/*
 * Emits only the block comment, or an empty string when CommentText is empty; the provider writes
 * these last.
 */
using System;
using System.Text;
namespace IxroTro.DDLProvider
{
  class DDLComment : DDLStatement
  {
    public override string GetDDLCode()
    {
      var lines = new StringBuilder();

      if (!string.IsNullOrEmpty(this.CommentText))
      {
        lines.AppendLine("/*" + this.CommentText.Replace("*/", "* /") + "*/");
      }
      return lines.ToString();
    }
  }
}
