/*
 * Produces a script skeleton for a function: the schema-qualified name, the parameter list, an
 * optional returns clause and a placeholder body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxroTro.DDLProvider
{
    class CreateFunctionStatement : DDLStatement
    {
        public string FunctionName { get; set; }
        private List<ProcedureParameter> _parameters = new List<ProcedureParameter>();

        public List<ProcedureParameter> Parameters
        {
                get { return _parameters; }
                set { _parameters = value; }
        }

        public string ReturnType { get; set; }

        public override string GetDDLCode()
        {
            StringBuilder sb = new StringBuilder();

            if (!String.IsNullOrEmpty(this.CommentText))
            {
                sb.AppendLine("/*" + this.CommentText.Replace("*/", "* /") + "*/");
            }

            // The whole definition is wrapped in a block comment, so the script carries it as text
            // to be filled in and not as an executable statement.
            sb.Append("/* Create Function " + NameTools.QualifyTableName(this.SchemaName, this.FunctionName) + " (");
            string cs = "";
            foreach (ProcedureParameter parameter in _parameters)
            {
                // Parameters are separated by commas, and each is rendered by ProcedureParameter
                // as @name followed by its type.
                sb.Append(cs + parameter.GetDDLCode());
                cs = ", ";
            }

            sb.AppendLine(")");
      
            if (!String.IsNullOrEmpty(this.ReturnType))
            {
                sb.AppendLine(" returns " + this.ReturnType);
            }
            sb.Append("begin\r\n -- TODO: add function body\r\nend\r\n */");
            return sb.ToString();
        }
    }
}
