/*
 * Produces a commented-out script skeleton for a stored procedure, with its schema-qualified name,
 * its parameters and a placeholder body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxroTro.DDLProvider
{
    class CreateProcedureStatement : DDLStatement
    {
        public string ProcedureName { get; set; }
        private List<ProcedureParameter> _parameters = new List<ProcedureParameter>();

        public List<ProcedureParameter> Parameters
        {
                get { return _parameters; }
                set { _parameters = value; }
        }

        public override string GetDDLCode()
        {
            StringBuilder sb = new StringBuilder();

            if (!String.IsNullOrEmpty(this.CommentText))
            {
                sb.AppendLine("/*" + this.CommentText.Replace("*/", "* /") + "*/");
            }

            sb.Append("/* Create Procedure " + NameTools.QualifyTableName(this.SchemaName, this.ProcedureName) + " (");
            string cs = "";
            foreach (ProcedureParameter parameter in _parameters)
            {
                sb.Append(cs + parameter.GetDDLCode());
                cs = ", ";
            }

            sb.AppendLine(") as \r\n -- TODO: add procedure body\r\n */");
            return sb.ToString();
        }
    
   }
}
