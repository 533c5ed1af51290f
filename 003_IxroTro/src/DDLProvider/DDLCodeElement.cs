/*
 * Base for anything that can render itself as DDL text.
 */
namespace IxroTro.DDLProvider
{
  abstract class DDLCodeElement
  {
    public abstract string GetDDLCode();
  }
}
