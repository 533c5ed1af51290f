/*
 * Renders one column check condition as the column name, a comparison symbol and a value, then
 * appends any further conditions chained to it. Conditions form a singly linked chain through
 * NextConstraint, joined by the NextConstraintOperator text. GetDDLCode recurses along that chain,
 * so a chain of n conditions yields one string with n comparisons.
 */
using System.Linq;
using System.Text;

namespace IxroTro.DDLProvider
{
    class ColumnConstraint
    {
        public TableColumn AppliesTo { get; set; }
        public ConstraintMemberOperator Operator { get; set; }
        public string ConstraintValue { get; set; }
        public ColumnConstraint NextConstraint { get; set; }
        public string NextConstraintOperator { get; set; }

        public string GetDDLCode()
        {
            StringBuilder sb = new StringBuilder();
            // The escaped name of the AppliesTo column is rendered.
            sb.Append(NameTools.EscapeName(this.AppliesTo.Name));
            // Each enum value maps to its SQL symbol. In and NotIn open a parenthesis that is
            // closed after the value, so ConstraintValue must already hold the comma-separated
            // list. An operator outside these cases adds no symbol.
            switch (this.Operator)
            {
                case ConstraintMemberOperator.Equals:
                    sb.Append("=");
                    break;
                case ConstraintMemberOperator.GreaterThan:
                    sb.Append(">");
                    break;
                case ConstraintMemberOperator.GreaterThanOrEqual:
                    sb.Append(">=");
                    break;
                case ConstraintMemberOperator.LessThan:
                    sb.Append("<");
                    break;
                case ConstraintMemberOperator.LessThanOrEqual:
                    sb.Append("<=");
                    break;
                case ConstraintMemberOperator.Not:
                    sb.Append("!=");
                    break;
                case ConstraintMemberOperator.In:
                    sb.Append(" in (");
                    break;
                case ConstraintMemberOperator.NotIn:
                    sb.Append(" not in (");
                    break;
            }
            sb.Append(this.ConstraintValue);
            if (this.Operator == ConstraintMemberOperator.In || this.Operator == ConstraintMemberOperator.NotIn)
            {
                sb.Append(")");
            }
            if (this.NextConstraint != null)
            {
                // Example: Age with >= and 18, chained by and to Age with < and 65, renders
                // Age>=18 and Age<65, apart from name escaping.
                sb.Append(" " + this.NextConstraintOperator + " " + this.NextConstraint.GetDDLCode());
            }
            return sb.ToString();
        }
    }
}
