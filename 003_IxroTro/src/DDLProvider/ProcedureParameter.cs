/*
 * Renders a routine parameter as an at sign, the escaped name, a space and the type text; for
 * example, Id with int gives @Id int, apart from escaping.
 */
using System.Linq;
using System.Text;
using GarbelioEDMXTools;

namespace IxroTro.DDLProvider
{
    class ProcedureParameter : DDLCodeElement
    {
        public string Name { get; set; }
        public string DataType { get; set; }

        public override string GetDDLCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("@" + NameTools.EscapeName(this.Name) + " " + this.DataType);
            return sb.ToString();
        }
    }
}
