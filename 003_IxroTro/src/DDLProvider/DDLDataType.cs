/*
 * Wraps a data type name, and its script text is that name unchanged; the parameterless
 * constructor leaves Name null.
 */
namespace IxroTro.DDLProvider
{
    class DDLDataType: DDLCodeElement
    {
        public DDLDataType()
        {
        }

        public DDLDataType(string typeName)
        {
            this.Name = typeName;
        }
        public string Name { get; set; }

        public override string GetDDLCode()
        {
            return this.Name;
        }
    }
}
