using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Windows.Forms;
using System.Text;

namespace DradeTec.DDLProvider {
  /// <summary>
  /// Renders a column definition as name, type, then optional inline default and check.
  /// </summary>
  internal class TableColumn : DDLCodeElement {
    public string Name { get; set; }
    /// <summary>
    /// DataType is inserted verbatim, e.g. "nvarchar(50) not null".
    /// </summary>
    public string DataType { get; set; }
    public string DefaultValue { get; set; }
    public ColumnConstraint CheckConstraint { get; set; }

    public override string GetDDLCode() {
      StringBuilder sb = new StringBuilder();
      sb.Append(NameTools.EscapeName(Name) + " " + DataType);
      if (!string.IsNullOrEmpty(DefaultValue)) {
        sb.Append(" default " + DefaultValue);
      }
      if (CheckConstraint != null) {
        // The check expression is enclosed in the parentheses that T-SQL requires.
        sb.Append(" check (" + CheckConstraint.GetDDLCode() + ")");
      }
      return sb.ToString();
    }
  }


  internal class DDLDataType : DDLCodeElement {
    public DDLDataType() {
    }
    public DDLDataType(string typeName) {
      this.Name = typeName;
    }
    public string Name { get; set; }

    public override string GetDDLCode() {
      return this.Name;
    }
  }



  // check constraints (which support constraint expressions)
  // a statement/expression consists of a series
  // each statement is not able to reference other statements
  // (you see that in export -> [Mass]>=(10) AND [Mass]<=(20));

  //  [velocity]>=(0) AND [velocity]<=(50)
  //  or
  //  [velocity]=(99)
  //  or
  //  x Not
  //  x greater than
  //  x greater than or equals
  //  x LessThan
  //  x LessThanOrEquals
  //  x In
  //  x NotIn
  internal class ColumnConstraint {
    /// <summary>
    /// Constraints form a chain through NextConstraint, joined by NextConstraintOperator, e.g.
    /// [Mass]&gt;=10 and then [Mass]&lt;=20.
    /// </summary>
    public TableColumn AppliesTo { get; set; }
    public ConstraintMemberOperator Operator { get; set; }
    public string ConstraintValue { get; set; }
    public ColumnConstraint NextConstraint { get; set; }
    public string NextConstraintOperator { get; set; }

    public string GetDDLCode() {
      var sb = new StringBuilder();
      // Without AppliesTo the expression starts at the operator with no column name before it.
      if (this.AppliesTo != null) {
        sb.Append(NameTools.EscapeName(this.AppliesTo.Name));
      }

      switch (this.Operator) {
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
          // In and NotIn open a parenthesis here that is closed after the value, e.g. [x] in
          // (1,2).
          sb.Append(" in (");
          break;
        case ConstraintMemberOperator.NotIn:
          sb.Append(" not in (");
          break;
        default:
          // Any operator value not listed above throws instead of emitting an unknown comparison.
          throw new NotImplementedException();
      }

      // The value is inserted as written, so strings must already be quoted and lists
      // comma-separated.
      sb.Append(this.ConstraintValue);

      if (this.Operator == ConstraintMemberOperator.In || this.Operator == ConstraintMemberOperator.NotIn) {
        sb.Append(")");
      }
      if (NextConstraint != null) {
        // The chain recurses with no cycle check, so a constraint linking back to itself never
        // ends.
        sb.Append(" " + NextConstraintOperator + " " + this.NextConstraint.GetDDLCode());
      }
      return sb.ToString();
    }

  }
}
